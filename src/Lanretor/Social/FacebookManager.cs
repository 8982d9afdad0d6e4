/*
 * Wraps the Facebook Unity SDK in one scene component that initializes the SDK, logs in with the
 * read or publish permission lists set on the component, logs out, and fetches profile pictures
 * and friend lists through Graph API calls. Results arrive asynchronously in SDK handlers, and
 * each handler raises the matching public event and then the callback passed to that call, where
 * both exist. The login and fetch methods do not check initialization themselves, so Init has to
 * have finished first. A logout is detected by polling FB.IsLoggedIn from a coroutine, and
 * pictures of friends are cached as PNG files under the temporary cache path.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;
using Lanretor.Network;

namespace Lanretor.Social
{
	/// <summary>
	/// Manager for Facebook functionality
	/// </summary>
	[AddComponentMenu("Lanretor/Managers/Facebook Manager")]
	public class FacebookManager : Util.SingletonBehaviour<FacebookManager>
	{
		/// <summary>
		/// Handle of the newest logout polling coroutine, kept so a repeated LogOut can stop the
		/// previous poller before starting another.
		/// </summary>
		private Coroutine _logOutListenerRoutine;
		
		private Action<FacebookManager> _initialized;
		/// <summary>
		/// The add accessor removes the delegate before adding it, so subscribing the same handler
		/// twice still leaves one copy that is invoked once; the other public events below follow
		/// the same rule.
		/// </summary>
		public event Action<FacebookManager> Initialized
		{
			add {
				_initialized -= value;
				_initialized += value;
			}
			remove {
				_initialized -= value;
			}
		}

		private Action<FacebookManager> _initializedCallback;
		/// <summary>
		/// Single stored callback for a pending Init; the setter first removes the delegate from
		/// Initialized so a handler that is both subscribed and passed to Init is not called twice
		/// by OnInit. A later Init with a callback replaces the earlier one.
		/// </summary>
		private Action<FacebookManager> InitializedCallback
		{
			get {
				return _initializedCallback;
			}
			set {
				this.Initialized -= value;
				_initializedCallback = value;
			}
		}
		
		private Action<FacebookManager, IResult> _loggedInWithReadPermissions;
		public event Action<FacebookManager, IResult> LoggedInWithReadPermissions
		{
			add {
				_loggedInWithReadPermissions -= value;
				_loggedInWithReadPermissions += value;
			}
			remove {
				_loggedInWithReadPermissions -= value;
			}
		}

		private Action<FacebookManager, IResult> _failedToLogInWithReadPermissions;
		public event Action<FacebookManager, IResult> FailedToLogInWithReadPermissions
		{
			add {
				_failedToLogInWithReadPermissions -= value;
				_failedToLogInWithReadPermissions += value;
			}
			remove {
				_failedToLogInWithReadPermissions -= value;
			}
		}

		private Action<FacebookManager, IResult> _loggedInWithPublishPermissions;
		public event Action<FacebookManager, IResult> LoggedInWithPublishPermissions
		{
			add {
				_loggedInWithPublishPermissions -= value;
				_loggedInWithPublishPermissions += value;
			}
			remove {
				_loggedInWithPublishPermissions -= value;
			}
		}

		private Action<FacebookManager, IResult> _failedToLogInWithPublishPermissions;
		public event Action<FacebookManager, IResult> FailedToLogInWithPublishPermissions
		{
			add {
				_failedToLogInWithPublishPermissions -= value;
				_failedToLogInWithPublishPermissions += value;
			}
			remove {
				_failedToLogInWithPublishPermissions -= value;
			}
		}

		private Action<FacebookManager> _loggedOut;
		public event Action<FacebookManager> LoggedOut
		{
			add {
				_loggedOut -= value;
				_loggedOut += value;
			}
			remove {
				_loggedOut -= value;
			}
		}

		private Action<FacebookManager> _loggedOutCallback;
		/// <summary>
		/// One-shot callback for a pending LogOut, cleared by OnLogOut after it runs; like
		/// InitializedCallback, its setter unsubscribes the same delegate from LoggedOut to avoid a
		/// double call.
		/// </summary>
		private Action<FacebookManager> LoggedOutCallback
		{
			get {
				return _loggedOutCallback;
			}
			set {
				this.LoggedOut -= value;
				_loggedOutCallback = value;
			}
		}
		
		public bool initOnAwake = true;
		/// <summary>
		/// These lists are passed unchanged to the SDK login calls and are also what
		/// HasReadPermissions and HasPublishPermissions check against.
		/// </summary>
		public List<string> readPermissions = new List<string>{ "public_profile", "email", "user_friends" };
		public List<string> publishPermissions = new List<string>{ "publish_actions" };

		/// <summary>
		/// True only if every entry of readPermissions is granted on the current token; an empty
		/// list gives true, and with no token any non-empty list gives false.
		/// </summary>
		public bool HasReadPermissions
		{
			get {
				foreach(string p in this.readPermissions) {
					if(!HasPermission(p)) {
						return false;
					}
				}
				return true;
			}
		}

		public bool HasPublishPermissions
		{
			get {
				foreach(string p in this.publishPermissions) {
					if(!HasPermission(p)) {
						return false;
					}
				}
				return true;
			}
		}

		/// <summary>
		/// Exact, case-sensitive match against the permissions of the current access token; returns
		/// false when there is no token.
		/// </summary>
		public bool HasPermission(string permission) {
			if(AccessToken.CurrentAccessToken == null) {
				return false;
			}
			foreach(string p in AccessToken.CurrentAccessToken.Permissions) {
				if(permission == p) {
					return true;
				}
			}
			return false;
		}

		public bool IsLoggedIn
		{
			get {
				return FB.IsLoggedIn;
			}
		}

		protected override void SingleAwake()
		{
			base.SingleAwake();

			if(this.initOnAwake) {
				Init();
			}
		}

		/// <summary>
		/// Two paths: while the SDK is not initialized, the callback is stored and later called
		/// from OnInit after the Initialized event; once it is, the callback runs immediately and
		/// the Initialized event is not raised again.
		/// </summary>
		public void Init(Action<FacebookManager> callback = null)
		{
			if(callback != null) {
				this.InitializedCallback = callback;
			}

			if(!FB.IsInitialized) {
				Print("Initializing Facebook SDK.");
				FB.Init(this.OnInit, this.OnHideUnity);
			}
			else {
				Print("Facebook SDK already initialized.");
				FB.ActivateApp();

				if(callback != null) {
					callback(this);
				}
			}
		}

		/// <summary>
		/// Called by the SDK when FB.Init finishes. On failure only a message is printed, so
		/// neither the Initialized event nor the stored callback fires.
		/// </summary>
		private void OnInit()
		{
			if(FB.IsInitialized) {
				Print("Initialized Facebook SDK");
				FB.ActivateApp();

				if(_initialized != null) {
					_initialized(this);
				}

				if(_initializedCallback != null) {
					_initializedCallback(this);
				}
			}
			else {
				Print("Failed to initialize the Facebook SDK");
			}
		}

		private void OnHideUnity(bool isGameShown)
		{

		}

		/// <summary>
		/// A null result, an error or a cancellation raises FailedToLogInWithReadPermissions and
		/// then errorCallback; otherwise the success event and resultCallback run only if
		/// FB.IsLoggedIn is true. A result with no error that still leaves the user logged out
		/// reaches neither path.
		/// </summary>
		public void LogInWithReadPermissions(Action<FacebookManager, IResult> resultCallback, Action<FacebookManager, IResult> errorCallback)
		{
			FB.LogInWithReadPermissions(this.readPermissions, (ILoginResult result) =>
            {
                // The failure handlers receive the null result here, so they must accept a null
                // IResult.
                if (result == null)
                {
                    if(_failedToLogInWithReadPermissions != null) {
						_failedToLogInWithReadPermissions(this, result);
					} 
                    if (errorCallback != null)
                        errorCallback(this, result);
                    return;
                }

                if (!String.IsNullOrEmpty(result.Error) || result.Cancelled)
                {
                    Print("Failed or cancelled log in with read permissions: " + result.Error);

					if(_failedToLogInWithReadPermissions != null) {
						_failedToLogInWithReadPermissions(this, result);
					} 
                    if (errorCallback != null)
                        errorCallback(this, result);
                    return;
                }

                if (FB.IsLoggedIn)
                {
					if(_loggedInWithReadPermissions != null) {
						_loggedInWithReadPermissions(this, result);
					} 

					if(resultCallback != null)
						resultCallback(this, result);
                }
            });
		}

		/// <summary>
		/// Overload for callers that rely only on the events.
		/// </summary>
		public void LogInWithReadPermissions()
		{
			LogInWithReadPermissions(null, null);
		}

		/// <summary>
		/// Same flow as the read-permission login, with publishPermissions and the publish events.
		/// </summary>
		public void LogInWithPublishPermissions(Action<FacebookManager, IResult> resultCallback, Action<FacebookManager, IResult> errorCallback)
		{
			FB.LogInWithPublishPermissions(this.publishPermissions, (ILoginResult result) =>
            {
                if (result == null)
                {
                    if(_failedToLogInWithPublishPermissions != null) {
						_failedToLogInWithPublishPermissions(this, result);
					} 
                    if (errorCallback != null)
                        errorCallback(this, result);
                    return;
                }

                if (!String.IsNullOrEmpty(result.Error) || result.Cancelled)
                {
                    Print("Failed or cancelled log in with publish permissions: " + result.Error);

					if(_failedToLogInWithPublishPermissions != null) {
						_failedToLogInWithPublishPermissions(this, result);
					} 
                    if (errorCallback != null)
                        errorCallback(this, result);
                    return;
                }

                if (FB.IsLoggedIn)
                {
					if(_loggedInWithPublishPermissions != null) {
						_loggedInWithPublishPermissions(this, result);
					} 

					if(resultCallback != null)
						resultCallback(this, result);
                }
            });
		}

		public void LogInWithPublishPermissions()
		{
			LogInWithPublishPermissions(null, null);
		}

		/// <summary>
		/// Returns without storing or calling the callback when no user is logged in, so a caller
		/// waiting on it hears nothing in that case.
		/// </summary>
		public void LogOut(Action<FacebookManager> callback)
		{
			if(!FB.IsLoggedIn) {
				return;
			}

			if(callback != null) {
				this.LoggedOutCallback = callback;
			}

			// Stopping the old poller keeps a single listener alive, so OnLogOut fires once per
			// logout.
			if(this._logOutListenerRoutine != null) {
				StopCoroutine(this._logOutListenerRoutine);
			}
			// StartCoroutine runs the listener up to its first yield right away, so its first
			// check happens before FB.LogOut is called and still sees the user logged in.
			this._logOutListenerRoutine = StartCoroutine(this.LogOutListener());

			FB.LogOut();
		}

		public void LogOut()
		{
			LogOut(null);
		}

		/// <summary>
		/// Polls every 0.1 seconds by starting a fresh copy of itself instead of looping, updating
		/// _logOutListenerRoutine each time so LogOut can stop the newest copy. If the SDK reports
		/// logged out 0.25 s after the call, checks run at about 0, 0.1, 0.2 and 0.3 s, and
		/// OnLogOut runs at the fourth.
		/// </summary>
		private IEnumerator LogOutListener()
		{
			if(FB.IsLoggedIn) {
				yield return new WaitForSeconds(0.1f);
				this._logOutListenerRoutine = StartCoroutine(this.LogOutListener());
			}
			else {
				OnLogOut();
			}
		}

		/// <summary>
		/// Raises LoggedOut, then the one-shot callback, which is cleared through the property so a
		/// later LogOut without a callback does not call it again.
		/// </summary>
		private void OnLogOut()
		{
			if(this._loggedOut != null) {
				this._loggedOut(this);
			}
			if(this._loggedOutCallback != null) {
				this._loggedOutCallback(this);
				this.LoggedOutCallback = null;
			}
		}

		public void FetchPictureForCurrentUser(int width, int height, bool getJSON, FacebookPictureType type, FacebookDelegate<IGraphResult> callback = null)
		{
			FetchPicture("me", width, height, getJSON, type, callback);
		}

		/// <summary>
		/// Builds the Graph request for /{facebookId}/picture. redirect is "0" when getJSON is
		/// true, asking for a JSON description of the picture instead of the image; type is the
		/// enum name lowercased, so FacebookPictureType.Normal becomes "normal". The raw
		/// IGraphResult goes to callback unchanged.
		/// </summary>
		public void FetchPicture(string facebookId, int width, int height, bool getJSON, FacebookPictureType type, FacebookDelegate<IGraphResult> callback = null)
		{
			var queryParams = new Dictionary<string, string>();
	        queryParams.Add("width", width.ToString());
	        queryParams.Add("height", height.ToString());
	        queryParams.Add("redirect", getJSON ? "0" : "1");
	        queryParams.Add("type", type.ToString().ToLower());
	        
	        Print("Getting current user picture with width: " + queryParams["width"] + " height: " + queryParams["height"] + " redirect: " + queryParams["redirect"] + " type: " + queryParams["type"]);
	        FB.API("/" + facebookId + "/picture", HttpMethod.GET, callback, queryParams);
		}

		public void FetchPictureForCurrentUser(int width, int height, FacebookPictureType type, Action<FacebookManager, Texture2D> resultCallback = null, Action<FacebookManager, string> errorCallback = null)
		{
			this.FetchPicture("me", width, height, type, resultCallback, errorCallback);
		}

		/// <summary>
		/// Always requests the image itself (getJSON false) and hands back result.Texture when the
		/// error string is empty, otherwise the error text.
		/// </summary>
		public void FetchPicture(string facebookId, int width, int height, FacebookPictureType type, Action<FacebookManager, Texture2D> resultCallback = null, Action<FacebookManager, string> errorCallback = null)
		{
			FetchPicture(facebookId, width, height, false, type, delegate(IGraphResult result) {

        		if (String.IsNullOrEmpty(result.Error))
				{
					if(resultCallback != null) {
						resultCallback(this, result.Texture);
					}
				}
				else
				{
					if(errorCallback != null) {
						errorCallback(this, result.Error);
					}
				}
				return;

			});
		}

		public void FetchFriendsForCurrentUser(Action<FacebookManager, List<FacebookFriend>> successCallback = null, Action<FacebookManager, IResult> errorCallback = null)
		{
			this.FetchFriends("me", successCallback, errorCallback);
		}

		/// <summary>
		/// Reads the "data" array of /{facebookId}/friends and wraps each entry in a
		/// FacebookFriend. A response without an error but also without a "data" list of the
		/// expected type goes to errorCallback with that result, even though its Error is empty.
		/// </summary>
		public void FetchFriends(string facebookId, Action<FacebookManager, List<FacebookFriend>> successCallback = null, Action<FacebookManager, IResult> errorCallback = null)
		{
			FB.API("/" + facebookId + "/friends", HttpMethod.GET, delegate(IGraphResult result) {

        		if (String.IsNullOrEmpty(result.Error))
				{
					Print("Fetched friends list");

					var friendsListAsObjects = new List<object>();
					// The list created above is replaced by the out argument; only the return
					// value decides which branch runs.
					if(result.ResultDictionary.TryGetValue<List<object>>("data", out friendsListAsObjects) == true) {

						var friends = new List<FacebookFriend>();
						foreach(object friend in friendsListAsObjects) {
							friends.Add(new FacebookFriend(friend));
						}

						if(successCallback != null) {
							successCallback(this, friends);
						}
						
					} else {
						Print("Error in parsing friends list");
						if(errorCallback != null) {
							errorCallback(this, result);
						}
					}
				}
				else
				{
					Print("Failed to fetch friends list: " + result.Error);
					if(errorCallback != null) {
						errorCallback(this, result);
					}
				}
				return;

			});
		}

		public void FetchInvitableFriendsForCurrentUser(Action<FacebookManager, List<FacebookInvitableFriend>> successCallback = null, Action<FacebookManager, IResult> errorCallback = null)
		{
			this.FetchInvitableFriends("me", successCallback, errorCallback);
		}

		public void FetchInvitableFriends(string facebookId, Action<FacebookManager, List<FacebookInvitableFriend>> successCallback = null, Action<FacebookManager, IResult> errorCallback = null)
		{
			// Same parsing as FetchFriends, for the invitable_friends edge and
			// FacebookInvitableFriend entries.
			FB.API("/" + facebookId + "/invitable_friends", HttpMethod.GET, delegate(IGraphResult result) {

        		if (String.IsNullOrEmpty(result.Error))
				{
					Print("Fetched invitable friends list");

					var friendsListAsObjects = new List<object>();
					if(result.ResultDictionary.TryGetValue<List<object>>("data", out friendsListAsObjects) == true) {

						var friends = new List<FacebookInvitableFriend>();
						foreach(object friend in friendsListAsObjects) {
							friends.Add(new FacebookInvitableFriend(friend));
						}

						if(successCallback != null) {
							successCallback(this, friends);
						}
						
					} else {
						Print("Error in parsing invitable friends list");
						if(errorCallback != null) {
							errorCallback(this, result);
						}
					}
				}
				else
				{
					Print("Failed to fetch friends list: " + result.Error);
					if(errorCallback != null) {
						errorCallback(this, result);
					}
				}
				return;

			});
		}

		/// <summary>
		/// Loads the image from the friend's pictureURL through NetworkManager; a null texture is
		/// not reported at all, as this overload has no error callback.
		/// </summary>
		public void FetchPicture(FacebookInvitableFriend user, Action<FacebookManager, Texture2D> resultCallback)
		{
			NetworkManager.Instance.LoadTexture(user.pictureURL, delegate(Texture2D newTexture) {
				if(newTexture != null) {
					if(resultCallback != null) {
						resultCallback(this, newTexture);
					}
				}
			});
		}

		/// <summary>
		/// Looks for a cached PNG at temporaryCachePath/ProfilePictures/{id}.png before asking the
		/// Graph API; width and height apply only to a new download, while a cached file comes back
		/// at whatever size it was saved.
		/// </summary>
		public void FetchPicture(FacebookFriend user, int width, int height, Action<FacebookManager, Texture2D> resultCallback = null, Action<FacebookManager, string> errorCallback = null)
		{
			// Create directories
			string dirPath = Application.temporaryCachePath + "/ProfilePictures";
			if(!Directory.Exists(dirPath)) {
				Print("Creating photos directory");
				Directory.CreateDirectory(dirPath);
			}

			// Search for cached photo
			string filePath = dirPath + "/" + user.id + ".png";
			if(File.Exists(filePath)) {

				// Age is measured from the file's creation time in local time: a file created 7.5
				// days ago is reused, one created 8.2 days ago is downloaded again.
				DateTime creationTime = File.GetCreationTime(filePath);
				DateTime currentTime = DateTime.Now;
				TimeSpan timePassed = currentTime - creationTime;

				// If photo was cached less than 8 days ago
				if(timePassed.TotalDays < 8) {
					// Get texture from cached photo
					byte[] byteData = File.ReadAllBytes(filePath);
					// The 128x128 size is only a starting value; LoadImage resizes the texture to
					// the dimensions of the stored image.
					Texture2D newTexture = new Texture2D(128, 128, TextureFormat.RGB24, false);
					newTexture.LoadImage(byteData);
					
					Print("Found recently cached photo: " + filePath);

					if(resultCallback != null) {
						resultCallback(this, newTexture);
					}
					return;
				} else {
					Print("Cached photo is too old");
				}
			}

			Print("Fetching new photo");
			// On success the download overwrites the cached file for this id before resultCallback
			// runs; errors pass straight to errorCallback and nothing is written.
			FetchPicture(user.id, width, height, FacebookPictureType.Normal, delegate(FacebookManager fbManager, Texture2D newTexture) {

				// Cache the downloaded photo
				File.WriteAllBytes(filePath, newTexture.EncodeToPNG());
				Print("Downloaded and saved photo to cache: " + filePath);

				if(resultCallback != null) {
					resultCallback(this, newTexture);
				}

			}, errorCallback);
		}
	}
}
