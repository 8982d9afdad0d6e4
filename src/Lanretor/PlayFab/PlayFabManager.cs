/*
 * Signs the player into PlayFab, using the Facebook token when a Facebook session exists and the
 * Android device id otherwise. It then wraps PlayFab client calls for user data, leaderboards,
 * friends, news, server time, title data, content and receipt validation. At login, a device id
 * login links any open Facebook session to the account, a failed link falls back to a Facebook
 * login, and a Facebook login that finds no account falls back to a device id login. Each login
 * success path replays purchases queued while logged out before raising LoggedIn. User data writes
 * run one at a time with one queued slot, and profile names and pictures are cached as files under
 * Application.temporaryCachePath with age limits.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Purchasing;

using PlayFab;
using PlayFab.ClientModels;
using PlayFab.SharedModels;

using MiniJSON;

using Facebook.Unity;

using Lanretor.Util;
using Lanretor.Config;
using Lanretor.Social;
using Lanretor.Network;
using Lanretor.Monetization;

using System;
using System.IO;
using System.Collections.Generic;

namespace Lanretor.PlayFab
{
	public partial class PlayFabManager
	{
		/// <summary>
		/// Runs once for the singleton. The pending list is created here, before anything can call
		/// ValidatePurchase. FacebookManager and PurchaseManager are looked up on the same
		/// GameObject when they are not assigned in the inspector. The Facebook login and logout
		/// handlers keep the PlayFab session in step with the Facebook session.
		/// </summary>
		protected override void SingleAwake ()
		{
			base.SingleAwake ();

			_titleId = PlayFabSettings.TitleId;

			_pendingPurchases = new List<PendingPurchase>();

			if (facebookManager == null) {
				facebookManager = GetComponent<FacebookManager>();
			}

			if (facebookManager != null) {
				facebookManager.LoggedInWithReadPermissions += OnFacebookLogIn;
				facebookManager.LoggedOut += OnFacebookLogOut;
			}

			if (purchaseManager == null) {
				purchaseManager = GetComponent<PurchaseManager>();
			}

			if (_sharedConfiguration == null) {
				_sharedConfiguration = SharedConfiguration.Instance;
			}
		}

		/// <summary>
		/// Logs in automatically only when logInOnStart is set and the PlayFab client has no
		/// session yet.
		/// </summary>
		private void Start ()
		{
			if (!IsLoggedIn && logInOnStart) {
				LogIn();
			}
		}

		/// <summary>
		/// LogIn registers this handler when Facebook is not ready yet. It retries the login once
		/// Facebook has initialized, with the default getUserData of true, unless a login has
		/// already succeeded by then.
		/// </summary>
		private void OnFacebookInitialize (FacebookManager manager)
		{
			if (!IsLoggedIn) {
				LogIn();
			}
		}

		/// <summary>
		/// Facebook has to be initialized before FB.IsLoggedIn can choose the path, so the login is
		/// deferred until the Initialized event fires. Init is called here only when the
		/// FacebookManager is not set to initialize on awake.
		/// </summary>
		public void LogIn (bool getUserData = true)
		{
			if (!Facebook.Unity.FB.IsInitialized) {
				Print("Facebook is not initialized. Listening.");
				facebookManager.Initialized += OnFacebookInitialize;

				if (!facebookManager.initOnAwake) {
					Print("Initializing Facebook.");
					facebookManager.Init(null);
				}
			}
			else {
				Print("Facebook is initialized.");

				if (FB.IsLoggedIn) {
					Print("Active Facebook session found. Logging into PlayFab with Facebook account.");
					LogInWithFacebookAccount(getUserData);
				}
				else {
					Print("No active Facebook session. Logging into PlayFab with Device Id.");
					LogInWithDeviceId(getUserData);
				}
			}
		}

		/// <summary>
		/// CreateAccount is true, so an unknown device id gets a new account, which shows up as
		/// NewlyCreated in the result. InfoRequestParameters is set only when getUserData is true,
		/// and only then can the login payload carry user data for LoggedIn.
		/// </summary>
		public void LogInWithDeviceId (bool getUserData = true)
		{
			Print("Logging in with Device Id.");

			LoginWithAndroidDeviceIDRequest request = new LoginWithAndroidDeviceIDRequest();
			request.TitleId = _titleId;
			request.AndroidDeviceId = DeviceId;
			request.OS = OperatingSystem;
			request.AndroidDevice = DeviceModel;
			request.CreateAccount = true;
			
			if (getUserData) {
				request.InfoRequestParameters = new GetPlayerCombinedInfoRequestParams();
				request.InfoRequestParameters.GetUserData = getUserData;
			}

			PlayFabClientAPI.LoginWithAndroidDeviceID(request, OnLogInWithDeviceId, OnLogInWithDeviceIdFailed);
		}

		/// <summary>
		/// Runs after a Facebook login with read permissions. It tries to attach the Facebook
		/// account to the current PlayFab account, and the link failure handler covers the case
		/// where that account already belongs to another player.
		/// </summary>
		private void OnFacebookLogIn (FacebookManager facebookManager, IResult result)
		{
			if (FB.IsLoggedIn) {
				Print("Logged into Facebook.");

				LinkOrLogInWithFacebookAccount();
			}
		}

		/// <summary>
		/// After a Facebook logout, the Facebook id is cleared and the player logs in again by
		/// device id with user data, so the session no longer depends on the Facebook account.
		/// </summary>
		private void OnFacebookLogOut (FacebookManager manager)
		{
			if (!FB.IsLoggedIn) {
				_facebookId = string.Empty;
				LogInWithDeviceId(true);
			}
		}

		/// <summary>
		/// Needs a current Facebook access token. If the link fails, OnLinkFacebookAccountFailed
		/// turns it into a Facebook login, which is why the name also says "log in".
		/// </summary>
		public void LinkOrLogInWithFacebookAccount ()
		{
			Print("Linking with Facebook account.");

			LinkFacebookAccountRequest request = new LinkFacebookAccountRequest();
			request.AccessToken = AccessToken.CurrentAccessToken.TokenString;
			PlayFabClientAPI.LinkFacebookAccount(request, OnLinkFacebookAccount, OnLinkFacebookAccountFailed);
		}

		/// <summary>
		/// Unlinking the device id afterwards means that a later device id login on this device,
		/// which sets CreateAccount, no longer opens this account. The unlink result is only logged
		/// and is not awaited before LoggedIn. LoggedIn gets null and 0 because a link result
		/// carries no user data, so listeners must call FetchUserData themselves.
		/// </summary>
		private void OnLinkFacebookAccount (LinkFacebookAccountResult result)
		{
			Print("Linked with Facebook account. Unlinking Device from account.");
			PlayFabClientAPI.UnlinkAndroidDeviceID(new UnlinkAndroidDeviceIDRequest() { AndroidDeviceId = DeviceId }, OnUnlinkDeviceId, OnUnlinkDeviceIdFailed);

			_facebookId = AccessToken.CurrentAccessToken.UserId;
			
			ValidatePendingPurchases();
			
			if (_loggedIn != null) {
				_loggedIn(this, null, 0);
			}
		}

		private void OnUnlinkDeviceId (PlayFabResultCommon result)
		{
			Print("Unlinked Device Id from account");
		}

		private void OnUnlinkDeviceIdFailed (PlayFabError error)
		{
			Print("Failed to unlink Device Id from account: " + error.ErrorMessage);
		}

		/// <summary>
		/// Either error code means the Facebook account or the current PlayFab account is already
		/// tied elsewhere. In both cases a Facebook login replaces the current device session with
		/// the account that owns the Facebook id. Any other error raises FailedToLogIn.
		/// </summary>
		private void OnLinkFacebookAccountFailed (PlayFabError error)
		{
			if (error.Error == PlayFabErrorCode.LinkedAccountAlreadyClaimed) {
				Print("The specified Facebook account is already tied to another account. Logging in using Facebook account instead.");
				LogInWithFacebookAccount();
			}
			else if (error.Error == PlayFabErrorCode.AccountAlreadyLinked) {
				Print("This account is already tied to another Facebook account. Logging in using Facebook account instead.");
				LogInWithFacebookAccount();
			}
			else {
				Print("Failed to link with Facebook account: " + error.ErrorMessage);
				
				if (_failedToLogIn != null) {
					_failedToLogIn(this, error.ErrorMessage);
				}
			}
		}

		/// <summary>
		/// CreateAccount is false, so a Facebook user with no PlayFab account gets AccountNotFound.
		/// That leads to a device id login, which then sees the Facebook session and links it,
		/// giving the chain Facebook login, device login, then link.
		/// </summary>
		private void LogInWithFacebookAccount (bool getUserData = true)
		{
			Print("Logging in with Facebook account.");

			LoginWithFacebookRequest request = new LoginWithFacebookRequest();
			request.TitleId = _titleId;
			request.AccessToken = AccessToken.CurrentAccessToken.TokenString;
			request.CreateAccount = false;
			
			if (getUserData) {
				request.InfoRequestParameters = new GetPlayerCombinedInfoRequestParams();
				request.InfoRequestParameters.GetUserData = getUserData;
			}
			
			PlayFabClientAPI.LoginWithFacebook(request, OnLogInWithFacebookAccount, OnLogInWithFacebookAccountFailed);
		}

		/// <summary>
		/// When a Facebook session is open, LoggedIn is held back until the link or the Facebook
		/// login finishes. Listeners then get a single LoggedIn for the final account, and the user
		/// data from this device payload is not passed on.
		/// </summary>
		private void OnLogInWithDeviceId (LoginResult result)
		{
			Print("Logged in with Device Id.");

			_sessionTicket = result.SessionTicket;
			_playFabId = result.PlayFabId;
			_facebookId = string.Empty;

			// Only logged. A new account still raises LoggedIn, with null and 0 when the payload
			// has no user data.
			if (result.NewlyCreated) {
				Print("New account created. No user data.");
			}

			if (FB.IsLoggedIn) {
				Print("Facebook session found. Attempting to link Facebook account with current PlayFab account.");
				LinkOrLogInWithFacebookAccount();
			}
			else {
				ValidatePendingPurchases();
				
				if (_loggedIn != null) {
					if (result.InfoResultPayload != null && result.InfoResultPayload.UserData != null) {
						_loggedIn(this, result.InfoResultPayload.UserData, result.InfoResultPayload.UserDataVersion);
					}
					else {
						_loggedIn(this, null, 0);
					}
				}
			}
		}

		private void OnLogInWithDeviceIdFailed (PlayFabError error)
		{
			Print("Failed to log in with Device Id: " + error.ErrorMessage);
			
			if (_failedToLogIn != null) {
				_failedToLogIn(this, error.ErrorMessage);
			}
		}

		private void OnLogInWithFacebookAccount (LoginResult result)
		{
			Print("Logged in with Facebook account.");

			_sessionTicket = result.SessionTicket;
			_playFabId = result.PlayFabId;
			_facebookId = AccessToken.CurrentAccessToken.UserId;

			ValidatePendingPurchases();
			
			if (_loggedIn != null) {
				if (result.InfoResultPayload != null && result.InfoResultPayload.UserData != null) {
					_loggedIn(this, result.InfoResultPayload.UserData, result.InfoResultPayload.UserDataVersion);
				}
				else {
					_loggedIn(this, null, 0);
				}
			}
		}

		/// <summary>
		/// AccountNotFound means no PlayFab account owns this Facebook id. The device id login then
		/// creates or opens the device's account and links the Facebook session to it.
		/// </summary>
		private void OnLogInWithFacebookAccountFailed (PlayFabError error)
		{
			if (error.Error == PlayFabErrorCode.AccountNotFound) {
				Print("Log in with Facebook account failed. No account tied to this Facebook account. Logging in with Device Id instead.");
				LogInWithDeviceId();
			}
			else {
				Print("Failed to log in with Facebook account: " + error.ErrorMessage);

				if (_failedToLogIn != null) {
					_failedToLogIn(this, error.ErrorMessage);
				}
			}
		}

		/// <summary>
		/// Registers an id from an external service on the current account. Both callbacks are
		/// empty, so the outcome is discarded.
		/// </summary>
		private void AddGenericID (string serviceName, string userId)
		{
			GenericServiceId genericId = new GenericServiceId();
			genericId.ServiceName = serviceName;
			genericId.UserId = userId;

			PlayFabClientAPI.AddGenericID(new AddGenericIDRequest() { GenericId = genericId }, OnAddGenericId, OnAddGenericIdError, null);
		}

		private void OnAddGenericId (AddGenericIDResult result)
		{
		}

		private void OnAddGenericIdError (PlayFabError error)
		{
		}

		/// <summary>
		/// On success the shared FetchedAccountInfo event is raised first and the per-call callback
		/// second. Errors go only to the per-call callback and raise no event.
		/// </summary>
		public void FetchAccountInfo (string playFabId, Action<PlayFabManager, UserAccountInfo> resultCallback = null, Action<PlayFabManager, string> errorCallback = null)
		{
			PlayFabClientAPI.GetAccountInfo(new GetAccountInfoRequest() { PlayFabId = playFabId }, (GetAccountInfoResult result) => {
				if (_fetchedAccountInfo != null) {
					_fetchedAccountInfo(this, result.AccountInfo);
				}
				
				if (resultCallback != null) {
					resultCallback(this, result.AccountInfo);
				}
			}, (PlayFabError error) => {
				Print("Failed to fetch account info: [" + error.Error + "] " + error.ErrorMessage);
				
				if (errorCallback != null) {
					errorCallback(this, error.ErrorMessage);
				}
			});
		}

		/// <summary>
		/// Passes the data source's version so that the server can skip data that has not changed.
		/// Without a data source the version is 0, which always fetches in full.
		/// </summary>
		public void FetchUserData (Action<PlayFabManager, Dictionary<string, UserDataRecord>, uint> resultCallback = null, Action<PlayFabManager, string> errorCallback = null)
		{
			FetchUserData(GetDataVersion(), resultCallback, errorCallback);
		}

		// Fetches your data if the dataVersion is different than the current version
		public void FetchUserData (uint dataVersion = 0, Action<PlayFabManager, Dictionary<string, UserDataRecord>, uint> resultCallback = null, Action<PlayFabManager, string> errorCallback = null)
		{
			Print("Fetching user data.");

			GetUserDataRequest request = new GetUserDataRequest();
			// Reads the signed-in player's own data, so PlayFabId is null and the request is
			// incomplete until a login has succeeded.
			request.PlayFabId = PlayFabId;

			// A version of 0 leaves IfChangedFromDataVersion unset, which makes the fetch
			// unconditional. For example, with version 12 the request asks for data only if it has
			// changed since version 12.
			if (dataVersion > 0) {
				request.IfChangedFromDataVersion = dataVersion;
			}

			PlayFabClientAPI.GetUserData(request,
			(GetUserDataResult result) => {
				Print("Fetched user data.");
				
				if (_fetchedUserData != null) {
					_fetchedUserData(this, result.Data, result.DataVersion);
				}
				
				if (resultCallback != null) {
					resultCallback(this, result.Data, result.DataVersion);
				}
			},
			(PlayFabError error) => {
				Print("Failed to fetch user data: [" + error.Error + "] " + error.ErrorMessage);

				if (errorCallback != null) {
					errorCallback(this, error.ErrorMessage);
				}
			});
		}

		// Updates the saved user data based on the current method that the User Data Source provides
		public void UpdateUserData (Action<PlayFabManager, uint> resultCallback = null, Action<PlayFabManager, string> errorCallback = null)
		{
			// With no data source there is nothing to save, so the error callback gets a fixed
			// message and no request is sent.
			if (_dataSource == null) {
				if (errorCallback != null) {
					errorCallback(this, "No data source found");
				}
				
				return;
			}
			
			UpdateUserData(GetUserData(), resultCallback, errorCallback);
		}

		// Updates the saved user data only
		public void UpdateUserData (Dictionary<string, string> userData, Action<PlayFabManager, uint> resultCallback = null, Action<PlayFabManager, string> errorCallback = null)
		{
			// The metadata comes from the data source or from the fallback getters. For example,
			// with no data source it holds the current local time, Application.version and "0".
			UpdateUserData(userData, Convert.ToString(GetSaveDataTimestamp()), GetApplicationVersion(), GetDataModelVersion(), resultCallback, errorCallback);
		}

		// Updates all of the saved data
		public void UpdateUserData (UpdateUserDataOperation operation)
		{
			// Replays a queued update. Its dictionary already contains Metadata from the first
			// call, so the metadata check skips it and the timestamp computed again here is not
			// used.
			UpdateUserData(operation.userData, operation.resultCallback, operation.errorCallback);
		}
		
		private void UpdateQueuedUserDataIfExists ()
		{
			// The flag is cleared before the replay, and _isUpdatingUserData is already false when
			// this runs from the completion callbacks, so the replay is sent at once rather than
			// queued again.
			if (_hasQueuedUpdateUserData && !_queuedUpdateUserDataOperation.isEmpty) {
				Print("Updating queued Update User Data operation");
				_hasQueuedUpdateUserData = false;
				UpdateUserData(_queuedUpdateUserDataOperation);
				_queuedUpdateUserDataOperation.Clear();
			}
		}

		// Updates the saved user data only and provides the timestamp, app version, and data model version as well
		public void UpdateUserData (PlayFabData playFabData, Action<PlayFabManager, uint> resultCallback = null, Action<PlayFabManager, string> errorCallback = null)
		{
			// A null dictionary is replaced with an empty one, so the write still carries the
			// Metadata entry and sends only that key.
			Dictionary<string, string> userData = playFabData.GetUserData();

			if (userData == null) {
				Print("User data is null");
				userData = new Dictionary<string, string>();
			}

			UpdateUserData(userData,
							playFabData.GetSaveDataTimestamp().ToString(),
							playFabData.GetApplicationVersion(),
							playFabData.GetDataModelVersion(), resultCallback, errorCallback);
		}

		// Does not reference the IUserDataSource
		public void UpdateUserData (Dictionary<string, string> userData, string timeStamp, string appVersion, string dataModelVersion, Action<PlayFabManager, uint> resultCallback = null, Action<PlayFabManager, string> errorCallback = null)
		{
			Print("Updating user data.");

			// Adds Metadata information to any user data updates
			if (!userData.ContainsKey("Metadata")) {
				Dictionary<string, string> metadata = new Dictionary<string, string>();
				metadata.Add("Timestamp", timeStamp);
				metadata.Add("AppVersion", appVersion);
				metadata.Add("DataModelVersion", dataModelVersion);
				userData.Add("Metadata", Json.Serialize(metadata));
			}

			// Only the most recent update waits. If A, B and C arrive in quick succession, A is
			// sent, B is queued, and then C replaces B. C is sent once A completes, and B's
			// callbacks never run.
			if (_isUpdatingUserData) {
				Print("Update User Data operation in progress. Queueing new operation for later.");
				_queuedUpdateUserDataOperation = new UpdateUserDataOperation(userData, resultCallback, errorCallback);
				_hasQueuedUpdateUserData = true;
				return;
			}
			
			_isUpdatingUserData = true;

			UpdateUserDataRequest request = new UpdateUserDataRequest();
			request.Data = userData;

			PlayFabClientAPI.UpdateUserData(request, (UpdateUserDataResult result) => {
				Print("Updated user data.");

				// The flag is reset on both success and failure, and before the callbacks and the
				// queue drain, so a failed write does not block later writes.
				_isUpdatingUserData = false;
				
				if (_updatedUserData != null) {
					_updatedUserData(this, result.DataVersion);
				}
				
				if (resultCallback != null) {
					resultCallback(this, result.DataVersion);
				}
				
				UpdateQueuedUserDataIfExists();
			}, (PlayFabError error) => {
				Print("Failed to update user data: [" + error.Error + "] " + error.ErrorMessage);

				_isUpdatingUserData = false;
				
				if(errorCallback != null) {
					errorCallback(this, error.ErrorMessage);
				}
				
				UpdateQueuedUserDataIfExists();
			});
		}

		/// <summary>
		/// These getters prefer the data source and otherwise return defaults, so UpdateUserData
		/// can build metadata with or without a source.
		/// </summary>
		private DateTime GetSaveDataTimestamp ()
		{
			return _dataSource != null ? _dataSource.GetSaveDataTimestamp() : DateTime.Now;
		}

		private string GetApplicationVersion ()
		{
			return _dataSource != null ? _dataSource.GetApplicationVersion() : Application.version;
		}

		private string GetDataModelVersion ()
		{
			return _dataSource != null ? _dataSource.GetDataModelVersion() : "0";
		}

		/// <summary>
		/// A version of 0 makes FetchUserData leave out the if-changed condition.
		/// </summary>
		private uint GetDataVersion ()
		{
			return _dataSource != null ? _dataSource.GetDataVersion() : 0;
		}

		/// <summary>
		/// Returns null without a data source. The UpdateUserData overload that calls this checks
		/// for a null source before using it.
		/// </summary>
		private Dictionary<string, string> GetUserData ()
		{
			return _dataSource != null ? _dataSource.GetUserData() : null;
		}

		public void FetchFriendsList (Action<PlayFabManager, List<FriendInfo>> resultCallback = null, Action<PlayFabManager, string> errorCallback = null)
		{
			Print("Fetching friends list");

			GetFriendsListRequest request = new GetFriendsListRequest();

			// The default request asks for the signed-in player's friends, and result.Friends is
			// passed on unfiltered.
			PlayFabClientAPI.GetFriendsList(request, (GetFriendsListResult result) => {
				Print("Retrieved friends list");

				if (resultCallback != null) {
					resultCallback(this, result.Friends);
				}
			}, (PlayFabError error) => {
				Print("Failed to get friends: [" + error.Error + "] " + error.ErrorMessage);

				if (errorCallback != null) {
					errorCallback(this, error.ErrorMessage);
				}
			});
		}

		// Please use SharedConstants class for keys
		public void FetchLeaderboardScores (string name, bool friendsOnly = false, int startPosition = 0, int maxResults = 10, Action<PlayFabManager, List<PlayerLeaderboardEntry>> resultCallback = null, Action<PlayFabManager, string> errorCallback = null)
		{
			// The friends-only form also counts Facebook friends as friends. The rows start at
			// startPosition and are capped at maxResults, for example 0 and 10 for the top ten.
			if (friendsOnly) {
				GetFriendLeaderboardRequest request = new GetFriendLeaderboardRequest();
				request.StatisticName = name;
				request.StartPosition = startPosition;
				request.MaxResultsCount = maxResults;
				request.IncludeFacebookFriends = true;

				PlayFabClientAPI.GetFriendLeaderboard(request, (GetLeaderboardResult result) => {
					Print("Fetched friend leaderboard score");

					if (resultCallback != null) {
						resultCallback(this, result.Leaderboard);
					}
				}, (PlayFabError error) => {
					Print("Failed to get friend leaderboard score: [" + error.Error + "] " + error.ErrorMessage);

					if (errorCallback != null) {
						errorCallback(this, error.ErrorMessage);
					}
				});
			}
			else {
				GetLeaderboardRequest request = new GetLeaderboardRequest();
				request.StatisticName = name;
				request.StartPosition = startPosition;
				request.MaxResultsCount = maxResults;

				PlayFabClientAPI.GetLeaderboard(request, (GetLeaderboardResult result) => {
					Print("Fetched leaderboard score");

					if (resultCallback != null) {
						resultCallback(this, result.Leaderboard);
					}
				}, (PlayFabError error) => {
					Print("Failed to get leaderboard score: [" + error.Error + "] " + error.ErrorMessage);
					
					if (errorCallback != null) {
						errorCallback(this, error.ErrorMessage);
					}
				});
			}
		}

		// Please use SharedConstants class for keys
		public void FetchLeaderboardScoresAroundPlayer (string name, bool friendsOnly = false, int maxResults = 2, Action<PlayFabManager, List<PlayerLeaderboardEntry>> resultCallback = null, Action<PlayFabManager, string> errorCallback = null)
		{
			// The around-player requests return up to maxResults rows near the signed-in player's
			// rank, which they look up through PlayFabId, so they need a finished login.
			if (friendsOnly) {
				GetFriendLeaderboardAroundPlayerRequest request = new GetFriendLeaderboardAroundPlayerRequest();
				request.StatisticName = name;
				request.PlayFabId = PlayFabId;
				request.MaxResultsCount = maxResults;

				PlayFabClientAPI.GetFriendLeaderboardAroundPlayer(request, (GetFriendLeaderboardAroundPlayerResult result) => {
					Print("Fetched friend leaderboard around player");

					if (resultCallback != null) {
						resultCallback(this, result.Leaderboard);
					}
				}, (PlayFabError error) => {
					Print("Failed to get friend leaderboard score around player: [" + error.Error + "] " + error.ErrorMessage);
					
					if (errorCallback != null) {
						errorCallback(this, error.ErrorMessage);
					}
				});
			}
			else {
				GetLeaderboardAroundPlayerRequest request = new GetLeaderboardAroundPlayerRequest();
				request.StatisticName = name;
				request.PlayFabId = PlayFabId;
				request.MaxResultsCount = maxResults;
				
				PlayFabClientAPI.GetLeaderboardAroundPlayer(request, (GetLeaderboardAroundPlayerResult result) => {
					Print("Fetched leaderboard around player");

					if (resultCallback != null) {
						resultCallback(this, result.Leaderboard);
					}
				}, (PlayFabError error) => {
					Print("Failed to get leaderboard score around player: [" + error.Error + "] " + error.ErrorMessage);
					
					if (errorCallback != null) {
						errorCallback(this, error.ErrorMessage);
					}
				});
			}
		}

		public void SubmitLeaderboardScore (string name, EncryptedInt score, Action<PlayFabManager> resultCallback = null, Action<PlayFabManager, string> errorCallback = null)
		{
			// Sends one StatisticUpdate that holds the plain value read from the EncryptedInt.
			Print("Submitting leaderboard score: " + name + " with value: " + score.Value);

			StatisticUpdate statisticUpdate = new StatisticUpdate();
			statisticUpdate.StatisticName = name;
			statisticUpdate.Value = score.Value;

			UpdatePlayerStatisticsRequest request = new UpdatePlayerStatisticsRequest();
			request.Statistics = new List<StatisticUpdate> { statisticUpdate };

			PlayFabClientAPI.UpdatePlayerStatistics(request, (UpdatePlayerStatisticsResult result) => {
				Print("Updated player score: " + name + " with value: " + score.Value);

				if (resultCallback != null) {
					resultCallback(this);
				}
			}, (PlayFabError error) => {
				Print("Failed to update statistic: [" + error.Error + "] " + error.ErrorMessage);

				if (errorCallback != null) {
					errorCallback(this, error.ErrorMessage);
				}
			});
		}

		// Please use SharedConstants class for keys
		public void FetchLeaderboardFeaturedScores (string name, bool friendsOnly = false, Action<PlayFabManager, List<PlayerLeaderboardEntry>> resultCallback = null, Action<PlayFabManager, string> errorCallback = null)
		{
			Print("Fetching featured leaderboard scores");

			// Fetches the top 6 first. If the player is not among them, it asks for 3 entries
			// around the player and returns the first 3 top entries followed by those, six rows in
			// all. For example, a player at position 40 sees positions 0 to 2 and then the rows
			// near 40.
			FetchLeaderboardScores(name, friendsOnly, 0, 6,
			(PlayFabManager m1, List<PlayerLeaderboardEntry> topLeaderboard) => {
				// -1 marks "not found", because position 0 is a valid top rank.
				int playerScorePosition = -1;

				foreach (PlayerLeaderboardEntry entry in topLeaderboard) {
					if (entry.PlayFabId == PlayFabId) {
						playerScorePosition = entry.Position;
						break;
					}
				}
				
				if (playerScorePosition < 0) {
					// Player's score not in top 6
					FetchLeaderboardScoresAroundPlayer(name, friendsOnly, 3, (PlayFabManager m2, List<PlayerLeaderboardEntry> aroundLeaderboard) => {
						bool playerHasScoreStored = false;
						
						foreach (PlayerLeaderboardEntry entry in aroundLeaderboard) {
							// A player entry at position 0 or with a score of 0 does not count as
							// a stored score. For example, a player whose statistic is 0 gets just
							// the top list back, not the merged list.
							if (entry.PlayFabId == PlayFabId && entry.Position > 0 && entry.StatValue > 0) {
								playerHasScoreStored = true;
								break;
							}
						}

						if (playerHasScoreStored) {
							List<PlayerLeaderboardEntry> mergedLeaderboard = new List<PlayerLeaderboardEntry>();
							
							int i = 0;
							foreach(PlayerLeaderboardEntry entry in topLeaderboard) {
								mergedLeaderboard.Add(entry);
								i++;
								if (i >= 3) {
									break;
								}
							}

							mergedLeaderboard.AddRange(aroundLeaderboard);

							Print("Player score is not in the top 6");
							
							if (resultCallback != null) {
								resultCallback(this, mergedLeaderboard);
							}
						}
						else {
							Print("Player doesn't have a score.");
							
							if (resultCallback != null) {
								resultCallback(this, topLeaderboard);
							}
						}
					}, errorCallback);
				}
				else {
					Print("Player score is in the top 6.");
					
					if (resultCallback != null) {
						resultCallback(this, topLeaderboard);
					}
				}
			}, errorCallback);
		}

		// Please use SharedConstants class for keys
		public void FetchLeaderboardFeaturedFacebookScores (string name, Action<PlayFabManager, List<PlayFabFacebookScore>> resultCallback, Action<PlayFabManager, string> errorCallback)
		{
			string nameDirectoryPath = Application.temporaryCachePath + "/ProfileNames";

			if (!Directory.Exists(nameDirectoryPath)) {
				Print("Creating names directory");
				Directory.CreateDirectory(nameDirectoryPath);
			}

			FetchLeaderboardFeaturedScores(name, true,
			(PlayFabManager m1, List<PlayerLeaderboardEntry> entries) => {
				FetchProfileName(PlayFabId, 
				(PlayFabManager m2, string playerName) => {
					FetchFriendsList(
						(PlayFabManager m3, List<FriendInfo> friends) => {
							List<PlayFabFacebookScore> facebookLeaderboard = new List<PlayFabFacebookScore>();
						
							foreach (PlayerLeaderboardEntry entry in entries) {
								// Uses the same folder and "<PlayFabId>.txt" naming as
								// FetchProfileName, so the names written here are later served
								// from that cache.
								string path = nameDirectoryPath + "/" + entry.PlayFabId + ".txt";
								PlayFabFacebookScore newScore = new PlayFabFacebookScore(entry);
								facebookLeaderboard.Add(newScore);

								if (entry.PlayFabId == PlayFabId) {
									newScore.fullName = playerName;
									newScore.facebookId = FacebookId;
								}
								else {
									foreach(FriendInfo friend in friends) {
										if (entry.PlayFabId == friend.FriendPlayFabId) {
											if (friend.FacebookInfo != null) {
												newScore.facebookId = friend.FacebookInfo.FacebookId;
												newScore.fullName = friend.FacebookInfo.FullName;
												File.WriteAllText(path, newScore.fullName);
											}
											break;
										}
									}
								}
							}
						
							if (resultCallback != null) {
								resultCallback(this, facebookLeaderboard);
							}
						}, 
						errorCallback
					);
				},
				errorCallback);
			},
			errorCallback);
		}

		// Caches name for maximum 31 days
		public void FetchProfileName (string playFabId, Action<PlayFabManager, string> resultCallback = null, Action<PlayFabManager, string> errorCallback = null)
		{
			string path = Application.temporaryCachePath + "/ProfileNames";
			
			if (!Directory.Exists(path)) {
				Print("Creating names directory");
				Directory.CreateDirectory(path);
			}

			string filePath = path + "/" + playFabId + ".txt";

			if (File.Exists(filePath)) {
				DateTime creationTime = File.GetCreationTime(filePath);

				if ((DateTime.Now - creationTime).TotalDays < 31) {
					string cachedDisplayName = File.ReadAllText(filePath);
					Print("Found recently cached name: " + filePath);

					if (resultCallback != null) {
						resultCallback(this, cachedDisplayName);
					}
					return;
				}
				else {
					Print("Cached name is too old");
				}
			}

			Print("Fetching new name for: " + playFabId);

			// The player's own Facebook name comes from the account info, and any other player's
			// comes from the signed-in player's friends list. Players who are not friends end in
			// the "Could not find friend account info" error.
			if (playFabId == PlayFabId) {
				Print("Fetching account info");

				FetchAccountInfo(playFabId, 
				                 (PlayFabManager m, UserAccountInfo accountInfo) => {
					if (accountInfo.FacebookInfo == null) {
						Print(playFabId + " does not have Facebook Info");

						if (errorCallback != null) {
							errorCallback(this, playFabId + " does not have Facebook Info");
						}
					}
					else {
						Print("Retrieved account info for: " + playFabId);

						string writtenDisplayName = accountInfo.FacebookInfo.FullName;
						File.WriteAllText(filePath, writtenDisplayName);
						Print("Fetched and saved name to cache: " + filePath);

						if (resultCallback != null) {
							resultCallback(this, writtenDisplayName);
						}
					}
				},
				                 errorCallback);
			}
			else {
				Print("Fetching friend info");

				FetchFriendsList((PlayFabManager m, List<FriendInfo> friends) => {
					bool foundFriendData = false;
					
					foreach(FriendInfo friend in friends) {
						if (friend.FriendPlayFabId == playFabId) {
							foundFriendData = true;

							if (friend.FacebookInfo == null) {
								Print(playFabId + " does not have Facebook Info");

								if (errorCallback != null) {
									errorCallback(this, playFabId + " does not have Facebook Info");
								}
							}
							else {
								Print("Retrieved account info for: " + playFabId);

								string writtenDisplayName = friend.FacebookInfo.FullName;
								File.WriteAllText(filePath, writtenDisplayName);
								Print("Fetched and saved name to cache: " + filePath);

								if (resultCallback != null) {
									resultCallback(this, writtenDisplayName);
								}
							}
							break;
						}
					}
					
					if (foundFriendData == false) {
						Print("Did not find friend info");
						
						if (errorCallback != null) {
							errorCallback(this, "Could not find friend account info");
						}
					}
				},
				errorCallback);
			}
		}

		// Caches image for maximum 8 days
		public void FetchProfilePicture (PlayFabFacebookScore socialScore, int width, int height, Action<PlayFabManager, Texture2D> resultCallback = null, Action<PlayFabManager, string> errorCallback = null)
		{
			string path = Application.temporaryCachePath + "/ProfilePictures";
			
			if (!Directory.Exists(path)) {
				Print("Creating photos directory");
				Directory.CreateDirectory(path);
			}

			// The cache key includes the size, so "abc_128x128.png" and "abc_64x64.png" are cached
			// separately for the same player. This path matches the playFabId overload, so both
			// overloads share one cache.
			string filePath = path + "/" + socialScore.playFabId + "_" + width + "x" + height + ".png";

			if (File.Exists(filePath)) {
				DateTime creationTime = File.GetCreationTime(filePath);

				if ((DateTime.Now - creationTime).TotalDays < 8) {
					byte[] bytes = File.ReadAllBytes(filePath);
					// LoadImage resizes the texture to the PNG's own size, so width and height
					// only set the first allocation.
					Texture2D texture = new Texture2D(width, height, TextureFormat.ARGB32, false);
					texture.LoadImage(bytes);
					socialScore.picture = texture;
					Print("Found recently cached photo: " + filePath);

					if (resultCallback != null) {
						resultCallback(this, texture);
					}
					return;
				}
				else {
					Print("Cached photo is too old");
				}
			}

			// Uses the facebookId already stored on the score without a PlayFab lookup. The
			// texture is also stored on socialScore.picture on both the cache path and the
			// download path.
			facebookManager.FetchPicture(socialScore.facebookId, width, height, FacebookPictureType.Normal,
			                             (FacebookManager fbManager, Texture2D newTexture) => {
				socialScore.picture = newTexture;
				File.WriteAllBytes(filePath, newTexture.EncodeToPNG());
				Print("Downloaded and saved photo to cache: " + filePath);

				if (resultCallback != null) {
					resultCallback(this, newTexture);
				}
			},
			                             (FacebookManager f, string error) => {
				if (errorCallback != null) {
					errorCallback(this, error);
				}
			});
		}

		// Caches image for maximum 8 days
		public void FetchProfilePicture (string playFabId, int width, int height, Action<PlayFabManager, Texture2D> resultCallback = null, Action<PlayFabManager, string> errorCallback = null)
		{
			string path = Application.temporaryCachePath + "/ProfilePictures";
			
			if (!Directory.Exists(path)) {
				Print("Creating photos directory");
				Directory.CreateDirectory(path);
			}

			string filePath = path + "/" + playFabId + "_" + width + "x" + height + ".png";

			if (File.Exists(filePath)) {
				DateTime creationTime = File.GetCreationTime(filePath);

				if ((DateTime.Now - creationTime).TotalDays < 8) {
					byte[] bytes = File.ReadAllBytes(filePath);
					Texture2D texture = new Texture2D(width, height, TextureFormat.ARGB32, false);
					texture.LoadImage(bytes);
					Print("Found recently cached photo: " + filePath);

					if (resultCallback != null) {
						resultCallback(this, texture);
					}
					return;
				}
				else {
					Print("Cached photo is too old");
				}
			}

			Print("Fetching new photo for: " + playFabId);

			if (playFabId == PlayFabId) {
				Print("Fetching account info");

				FetchAccountInfo(playFabId, 
				                 (PlayFabManager m, UserAccountInfo accountInfo) => {
					if (accountInfo.FacebookInfo == null) {
						Print(playFabId + " does not have Facebook Info");

						if (errorCallback != null) {
							errorCallback(this, playFabId + " does not have Facebook Info");
						}
					}
					else {
						Print("Retrieved account info for: " + playFabId);

						facebookManager.FetchPicture(accountInfo.FacebookInfo.FacebookId, width, height, FacebookPictureType.Normal,
						                             (FacebookManager fbManager, Texture2D newTexture) => {
							File.WriteAllBytes(filePath, newTexture.EncodeToPNG());
							Print("Downloaded and saved photo to cache: " + filePath);

							if (resultCallback != null) {
								resultCallback(this, newTexture);
							}
						},
						                             (FacebookManager f, string error) => {
							if (errorCallback != null) {
								errorCallback(this, error);
							}
						});
					}
				},
				errorCallback);
			}
			else {
				Print("Fetching friend info");

				FetchFriendsList((PlayFabManager m, List<FriendInfo> friends) => {
					bool foundFriendData = false;
					
					foreach(FriendInfo friend in friends) {
						if (friend.FriendPlayFabId == playFabId) {
							foundFriendData = true;

							if (friend.FacebookInfo == null) {
								Print(playFabId + " does not have Facebook Info");

								if (errorCallback != null) {
									errorCallback(this, playFabId + " does not have Facebook Info");
								}
							}
							else {
								Print("Retrieved account info for: " + playFabId);

								facebookManager.FetchPicture(friend.FacebookInfo.FacebookId, width, height, FacebookPictureType.Normal,
								                             (FacebookManager fbManager, Texture2D newTexture) => {
									File.WriteAllBytes(filePath, newTexture.EncodeToPNG());
									Print("Downloaded and saved photo to cache: " + filePath);

									if (resultCallback != null) {
										resultCallback(this, newTexture);
									}
								},
								                             (FacebookManager f, string error) => {
									if (errorCallback != null) {
										errorCallback(this, error);
									}
								});
							}
							break;
						}
					}
					
					if (foundFriendData == false) {
						Print("Did not find friend info");
						
						if (errorCallback != null) {
							errorCallback(this, "Could not find friend info");
						}
					}
				},
				errorCallback);
			}
		}

		public void FetchNews (int maxEntries, Action<PlayFabManager, List<TitleNewsItem>> resultCallback, Action<PlayFabManager, string> errorCallback)
		{
			Print("Fetching title news");

			GetTitleNewsRequest request = new GetTitleNewsRequest();
			// Count caps the number of news items returned, for example 5 for at most five.
			request.Count = maxEntries;

			PlayFabClientAPI.GetTitleNews(request, (GetTitleNewsResult titleNewsResult) => {
				Print("Successfully fetched title news");

				if (resultCallback != null) {
					resultCallback(this, titleNewsResult.News);
				}
			}, (PlayFabError error) => {
				Print("Failed to fetch title news: " + error.ErrorMessage + " with error code: " + error.Error);

				if (errorCallback != null) {
					errorCallback(this, error.ErrorMessage);
				}
			});
		}

		public void FetchTime (Action<PlayFabManager, DateTime> resultCallback, Action<PlayFabManager, string> errorCallback)
		{
			Print("Fetching server time");

			GetTimeRequest request = new GetTimeRequest();

			// Returns the PlayFab server's time, so the result does not depend on the device
			// clock.
			PlayFabClientAPI.GetTime(request, (GetTimeResult result) => {
				Print("Successfully fetched server time");

				if (resultCallback != null) {
					resultCallback(this, result.Time);
				}
			}, (PlayFabError error) => {
				Print("Failed to fetch server time: " + error.ErrorMessage + " with error code: " + error.Error);
				
				if (errorCallback != null) {
					errorCallback(this, error.ErrorMessage);
				}
			});
		}

		public void FetchTitleData (List<string> keys, Action<PlayFabManager, Dictionary<string, string>> resultCallback, Action<PlayFabManager, string> errorCallback)
		{
			Print("Fetching title data");

			GetTitleDataRequest request = new GetTitleDataRequest();

			// With null keys, Keys is left unset, and PlayFab then returns all title data.
			if (keys != null) {
				request.Keys = keys;
			}

			PlayFabClientAPI.GetTitleData(request, (GetTitleDataResult result) => {
				Print("Successfully fetched title data");

				if (resultCallback != null) {
					resultCallback(this, result.Data);
				}
			}, (PlayFabError error) => {
				Print("Failed to fetch title data: " + error.ErrorMessage + " with error code: " + error.Error);
				
				if (errorCallback != null) {
					errorCallback(this, error.ErrorMessage);
				}
			});
		}

		public void FetchContentURL (string key, Action<PlayFabManager, string> resultCallback, Action<PlayFabManager, string> errorCallback)
		{
			Print("Fetching content url");

			GetContentDownloadUrlRequest request = new GetContentDownloadUrlRequest();
			request.Key = key;

			PlayFabClientAPI.GetContentDownloadUrl(request, (GetContentDownloadUrlResult result) => {
				Print("Successfully fetched content url: " + result.URL);

				if (resultCallback != null) {
					resultCallback(this, result.URL);
				}
			}, (PlayFabError error) => {
				Print("Failed to fetch content url: " + error.ErrorMessage + " with error code: " + error.Error);
				
				if (errorCallback != null) {
					errorCallback(this, error.ErrorMessage);
				}
			});
		}

		public void FetchImageContent (string key, Action<PlayFabManager, Texture2D> resultCallback, Action<PlayFabManager, string> errorCallback)
		{
			Print("Fetching image content");

			// Two steps: the content download URL is fetched first and then loaded as a texture.
			// Errors from the URL request reach errorCallback, while LoadTexture is given only a
			// success handler.
			FetchContentURL(key, (PlayFabManager m, string url) => {
				NetworkManager.Instance.LoadTexture(url, (Texture2D texture) => {
					Print("Successfully fetched image content");
					
					if (resultCallback != null) {
						resultCallback(this, texture);
					}
				});
			}, errorCallback);
		}

		/// <summary>
		/// Called from each login success handler. Each purchase queued while logged out is
		/// validated with its original callback, and the list is then cleared so each one is
		/// replayed only once.
		/// </summary>
		public void ValidatePendingPurchases ()
		{
			Print ("Validating pending purchases");

			foreach (PendingPurchase pendingPurchase in _pendingPurchases) {
				Print("Validating: " + pendingPurchase.purchasedProduct.definition.id);

				ValidatePurchase(pendingPurchase);
			}

			_pendingPurchases.Clear();

			Print("Finished validating pending purchases");
		}

		private void ValidatePurchase (PendingPurchase pendingPurchase)
		{
			ValidatePurchase(pendingPurchase.purchasedProduct, pendingPurchase.callback);
		}

		public void ValidatePurchase (Product purchasedProduct, Action<Product, Lanretor.Monetization.ValidationResult> result)
		{
			// While logged out, the purchase and its callback are stored, and the result arrives
			// only after a later login.
			if (!IsLoggedIn) {
				PendingPurchase pendingPurchase = new PendingPurchase(purchasedProduct, result);
				_pendingPurchases.Add(pendingPurchase);
				return;
			}
			
			// Unity IAP receipts are a JSON wrapper. The Google Play branch reads its "Payload"
			// string, which is itself JSON holding "json" and "signature".
			Dictionary<string, object> wrapper = Json.Deserialize(purchasedProduct.receipt) as Dictionary<string, object>;

			// The store is chosen by the build configuration: Amazon Appstore builds validate
			// through Amazon, and every other store goes through Google Play.
			if (_sharedConfiguration.buildConfiguration.storeConfiguration == StoreType.AmazonApps) {
				ValidateAmazonReceiptRequest request = new ValidateAmazonReceiptRequest();

				if (purchaseManager != null) {
					request.UserId = purchaseManager.AmazonUserId;
				}

				request.ReceiptId = purchasedProduct.transactionID;
				request.CurrencyCode = purchasedProduct.metadata.isoCurrencyCode;
				// PlayFab expects the price in hundredths, truncated by the cast. For example, a
				// localized price of 4.99 becomes 499.
				request.PurchasePrice = (int) (purchasedProduct.metadata.localizedPrice * 100);

				PlayFabClientAPI.ValidateAmazonIAPReceipt(request, 
				                                          (ValidateAmazonReceiptResult validationResult) => {
					Print("Successfully validated Amazon receipt");
					
					if (result != null) {
						result(purchasedProduct, Lanretor.Monetization.ValidationResult.Success);
					}
				},
				                                          (PlayFabError error) => {
					Print("Failed to validate Amazon receipt: " + error.ErrorMessage + " with error code: " + error.Error);
					
					if (result != null) {
						result(purchasedProduct, GetValidationResultError(error));
					}
				});
			}
			else {
				Dictionary<string, object> payload = Json.Deserialize((string) wrapper["Payload"]) as Dictionary<string, object>;

				ValidateGooglePlayPurchaseRequest request = new ValidateGooglePlayPurchaseRequest();
				request.ReceiptJson = (string) payload["json"];
				request.Signature = (string) payload["signature"];
				request.CurrencyCode = purchasedProduct.metadata.isoCurrencyCode;
				request.PurchasePrice = (uint) (purchasedProduct.metadata.localizedPrice * 100);

				PlayFabClientAPI.ValidateGooglePlayPurchase(request, 
				                                            (ValidateGooglePlayPurchaseResult validationResult) => {
					Print("Successfully validated Google Play receipt");
					
					if (result != null) {
						result(purchasedProduct, Lanretor.Monetization.ValidationResult.Success);
					}
				},
				                                            (PlayFabError error) => {
					Print("Failed to validate Google Play receipt: " + error.ErrorMessage + " with error code: " + error.Error);
					
					if (result != null) {
						result(purchasedProduct, GetValidationResultError(error));
					}
				});
			}
		}

		/// <summary>
		/// Maps the receipt-related PlayFab error codes one to one onto ValidationResult values.
		/// Any other code, such as a network error, becomes Unknown.
		/// </summary>
		private Lanretor.Monetization.ValidationResult GetValidationResultError (PlayFabError error)
		{
			switch (error.Error) {
			case PlayFabErrorCode.InvalidReceipt:
				return Lanretor.Monetization.ValidationResult.InvalidReceipt;
			case PlayFabErrorCode.ReceiptAlreadyUsed:
				return Lanretor.Monetization.ValidationResult.ReceiptAlreadyUsed;
			case PlayFabErrorCode.ReceiptCancelled:
				return Lanretor.Monetization.ValidationResult.ReceiptCancelled;
			case PlayFabErrorCode.ReceiptDoesNotContainInAppItems:
				return Lanretor.Monetization.ValidationResult.ReceiptDoesNotContainInAppItems;
			case PlayFabErrorCode.ReceiptContainsMultipleInAppItems:
				return Lanretor.Monetization.ValidationResult.ReceiptContainsMultipleInAppItems;
			case PlayFabErrorCode.InvalidBundleID:
				return Lanretor.Monetization.ValidationResult.InvalidBundleID;
			case PlayFabErrorCode.InvalidCurrencyCode:
				return Lanretor.Monetization.ValidationResult.InvalidCurrencyCode;
			case PlayFabErrorCode.InvalidOrMissingKey:
				return Lanretor.Monetization.ValidationResult.InvalidOrMissingKey;
			default:
				return Lanretor.Monetization.ValidationResult.Unknown;
			}
		}
	}
}
