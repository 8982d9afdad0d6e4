/*
 * Produces the list of gifts the current player may claim right now. FetchClaimableGifts checks
 * login, connectivity and an in-progress flag, gets the server time, and then takes gift
 * configuration from memory, else a file in the temporary cache directory, else PlayFab title
 * data. New or cached JSON goes through IngestGiftData, which rebuilds gifts and keeps only
 * entries whose min_version the app meets. RefreshClaimableGifts then narrows gifts to
 * claimableGifts by date window, claimed status and filters. The delegate supplies player facts
 * such as id, first login date, purchase count and claimed gifts.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;

using Lanretor.Config;
using Lanretor.Data;
using Lanretor.Network;
using Lanretor.Util;

namespace Lanretor.PlayFab
{
	/// <summary>
	/// The required InternetReachabilityVerifier on the same GameObject is fetched in SingleAwake
	/// and read by IsOnline.
	/// </summary>
	[AddComponentMenu("Lanretor/Managers/PlayFab Gift Manager"), RequireComponent(typeof(InternetReachabilityVerifier))]
	public class PlayFabGiftManager : SingletonBehaviour<PlayFabGiftManager>
	{
		/// <summary>
		/// Local time when the in-memory gifts were last loaded from the network or the cache file.
		/// It starts at DateTime.MinValue, so the first fetch never counts as fresh.
		/// </summary>
		public DateTime lastUpdateTime;
		/// <summary>
		/// Cache lifetime in seconds: 24 × 60 × 60 = 86400, or one day. Both the in-memory check
		/// and the file check use it.
		/// </summary>
		public double cacheDuration = 24.0 * 60 * 60;

		public string titleDataKey = "Gifts";

		public string cacheDirectory = "Promos";
		public string configFileName = "gifts_config.dat";

		public List<PlayFabGift> gifts = new List<PlayFabGift>();
		/// <summary>
		/// Rebuilt by RefreshClaimableGifts. Callers receive a copy through resultCallback, so
		/// changing their list does not change this one.
		/// </summary>
		public List<PlayFabGift> claimableGifts = new List<PlayFabGift>();

		private IPlayFabGiftDelegate _delegate;
		private PlayFabManager _playFabManager;
		private NetworkManager _networkManager;
		private InternetReachabilityVerifier _reachability;

		/// <summary>
		/// Held for the whole asynchronous fetch, so a second call fails at once instead of
		/// overlapping. Every completion path clears it before invoking a callback, which lets a
		/// callback start another fetch.
		/// </summary>
		private bool _isFetching;

		///////////////////////////////////////////////////////////////////////////

		public IPlayFabGiftDelegate Delegate {
			get { return _delegate; }
			set { _delegate = value; }
		}

		///////////////////////////////////////////////////////////////////////////

		#region Initializing

		protected override void SingleAwake() {
			base.SingleAwake();

			_reachability = GetComponent<InternetReachabilityVerifier>();

			if (_playFabManager == null) {
				_playFabManager = PlayFabManager.Instance;
			}
			if (_networkManager == null) {
				_networkManager = NetworkManager.Instance;
			}
		}

		#endregion

		///////////////////////////////////////////////////////////////////////////

		public void FetchClaimableGifts(Action<PlayFabGiftManager, DateTime, List<PlayFabGift>> resultCallback, Action<PlayFabGiftManager, string> errorCallback) {
			// Check if PlayFab is logged in
			if (!_playFabManager.IsLoggedIn) {
				if (errorCallback != null) {
					errorCallback(this, "PlayFab is not logged in");
				}
				return;
			}

			// Check if the device is online
			if (!this.IsOnline()) {
				if (errorCallback != null) {
					errorCallback(this, "Device is offline");
				}
				return;
			}

			// Check if we're already fetching gift data
			if (_isFetching) {
				if (errorCallback != null) {
					errorCallback(this, "Promo Manager has unfinished fetch operation");
				}
				return;
			}
			_isFetching = true;

			// Fetch the time
			_playFabManager.FetchTime((_, time) => {

				// The server time is converted to local time so it compares directly with
				// lastUpdateTime and with the local file creation time read below.
				DateTime currentDate = time.ToLocalTime();
				// Seconds since the last load. For example, a load 10 hours ago gives 36000, which
				// is under 86400, so the in-memory gifts are reused. A configuration with zero
				// gifts never takes that path.
				double dt = (currentDate - lastUpdateTime).TotalSeconds;

				// If the current config time is within cache duration use it
				if (gifts.Count > 0 && dt <= cacheDuration) {
					Print("Using loaded gift configuration");
					_isFetching = false;

					this.RefreshClaimableGifts(currentDate);
					if (resultCallback != null) {
						resultCallback(this, currentDate, new List<PlayFabGift>(claimableGifts));
					}
				}
				else {
					// Get cache directory
					string fullDirectory = Application.temporaryCachePath + "/" + cacheDirectory;
					if (!Directory.Exists(fullDirectory)) Directory.CreateDirectory(fullDirectory);

					// If the cache duration is within range load the cached data, otherwise save the cache date and fetch the new data.
					string fullPath = fullDirectory + "/" + configFileName;

					if (File.Exists(fullPath)) {
					
						// The file's creation time serves as the cache timestamp. A file created
						// 30 hours ago is 108000 seconds old, over 86400, so title data is fetched
						// again. Empty file content also falls through to the network.
						DateTime creationDate = File.GetCreationTime(fullPath);
						if ((currentDate - creationDate).TotalSeconds < cacheDuration) {
							string jsonString = (string)FileHelper.LoadBinaryData(DirectoryType.TemporaryCache, cacheDirectory, configFileName);

							if (!string.IsNullOrEmpty(jsonString)) {
								Print("Found cached gift data");
								_isFetching = false;
								// Matches the in-memory age to the file's age, so both caches
								// expire at the same moment.
								lastUpdateTime = creationDate;
								this.IngestGiftData(jsonString);
								
								this.RefreshClaimableGifts(currentDate);
								if (resultCallback != null) {
									resultCallback(this, currentDate, new List<PlayFabGift>(claimableGifts));
								}

								return;
							}
						}
					}

					// Fetch title data
					Print("Fetching new gift configuration");
					_playFabManager.FetchTitleData(new List<string> { titleDataKey },
						(_, data) => {
							// This is set before the key check. If the key is missing, any
							// previous gifts stay in memory and are treated as fresh for another
							// cacheDuration.
							this.lastUpdateTime = currentDate;

							string jsonData;
							if (data.TryGetValue(titleDataKey, out jsonData)) {

								// Writes the JSON that later calls read back while the file is
								// younger than cacheDuration.
								FileHelper.SaveBinaryData(DirectoryType.TemporaryCache, cacheDirectory, configFileName, jsonData);
								this.IngestGiftData(jsonData);

								this.RefreshClaimableGifts(currentDate);

								_isFetching = false;
								if (resultCallback != null) {
									resultCallback(this, currentDate, new List<PlayFabGift>(claimableGifts));
								}
							}
							else {
								string error = "Error parsing gift data.";
								Print(error);
								_isFetching = false;
								if (errorCallback != null) {
									errorCallback(this, error);
								}
							}
						},
						(_, error) => {
							Print("Error while fetching title data for gifts: " + error);
							_isFetching = false;
							if (errorCallback != null) {
								errorCallback(this, error);
							}
						}
					);

				}

			},
			(_, error) => {
				Print("Error while fetching time for gift items: " + error);
				_isFetching = false;
				if (errorCallback != null) {
					errorCallback(this, error);
				}
			});

		}

		///////////////////////////////////////////////////////////////////////////

		#region Data Ingestion

		private void IngestGiftData(string jsonData) {
			Print("Ingesting gift data");
			// Clears first, so gifts holds only this payload's entries. The JSON must be an object
			// whose "gifts" key holds an array of gift objects; without that key, gifts stays
			// empty.
			gifts.Clear();

			Dictionary<string, object> giftsDict = MiniJSON.Json.Deserialize(jsonData) as Dictionary<string, object>;

			object giftsData;
			if (giftsDict.TryGetValue("gifts", out giftsData)) {
				List<object> giftsData_list = giftsData as List<object>;

				foreach (var obj in giftsData_list) {
					Dictionary<string, object> gift_dict = obj as Dictionary<string, object>;

					// Entries that need a newer app version are dropped here and never reach
					// claimableGifts.
					if (this.MeetsMinimumVersionRequirement(gift_dict)) {
						PlayFabGift gift = new PlayFabGift(gift_dict);
						gifts.Add(gift);
					}
				}
			}
		}

		#endregion

		///////////////////////////////////////////////////////////////////////////

		#region Claimable Gifts Update

		private void RefreshClaimableGifts(DateTime date) {
			claimableGifts.Clear();
			
			foreach (PlayFabGift gift in gifts) {

				// Check if current date is within our gift package's date range
				if (date < gift.StartDate || date > gift.EndDate) {
					continue;
				}

				// Check if we already received this gift
				if (_delegate != null && _delegate.HasClaimedGift(gift.giftID)) {
					continue;
				}

				// Evaluate filters
				bool shouldAddProduct = true;
				int requiredFilters = gift.requiredFilters;

				Print("required filters: " + requiredFilters);

				// A requiredFilters of 0 or less adds the gift without evaluating any filter.
				if (requiredFilters > 0) {
					int remainingFilters = gift.filters.Count;
					int passedFilters = 0;

					// Stops early once enough filters pass, or when the filters left cannot reach
					// the target. With three filters and two required, a first failure leaves
					// remaining at 2, and 2 > 0 + 2 is false, so evaluation continues. A second
					// failure gives 2 > 0 + 1 and rejects the gift without checking the third. An
					// empty filter list skips the loop and adds the gift.
					foreach (PlayFabPlayerFilter filter in gift.filters) {
						if (IsFilterPassed(filter, date)) {
							Print("passed filter: " + filter.type);
							passedFilters++;
						}

						if (passedFilters >= requiredFilters) {
							break;
						}

						remainingFilters--;
						if ((requiredFilters > (passedFilters + remainingFilters))) {
							shouldAddProduct = false;
							break;
						}
					}
				}

				if (!shouldAddProduct) {
					continue;
				}

				// Add gift to claimable list
				claimableGifts.Add(gift);
			}
		}

		#endregion

		#region Filter Evaluation

		/// <summary>
		/// Checks one filter against the player, the device or the fetched time. Player-based types
		/// return false without a delegate, and unparseable values and unknown filter types also
		/// return false. For comparison types, any rule other than the four listed falls back to
		/// equality.
		/// </summary>
		private bool IsFilterPassed(PlayFabPlayerFilter filter, DateTime currentDate) {

			if (filter.type == PlayFabPlayerFilterType.PlayerID)
			{
				if (_delegate != null)
				{
					string playerID = _delegate.GetPlayFabId();

					// The value is a comma-separated list of ids. Each one is trimmed and compared
					// case-sensitively, so "a1, b2" matches player id "b2".
					string[] validIDs = filter.value.Split(',');
					foreach (string validIdStr in validIDs) {
						string validId = validIdStr.Trim();
						if (validId.Equals(playerID)) {
							return true;
						}
					}
					return false;
				}
				else {
					return false;
				}
			}
			// FIRST LOGIN
			else if (filter.type == PlayFabPlayerFilterType.FirstLogin)
			{
				if (_delegate != null)
				{
					DateTime firstLoginDate = _delegate.GetFirstLoginDate();

					DateTime refDate;
					if (DateTime.TryParse(filter.value, out refDate)) {

						if (filter.rule == FilterRule.HigherThanValue) {
							return firstLoginDate > refDate;
						}
						else if (filter.rule == FilterRule.HigherOrEqualValue) {
							return firstLoginDate >= refDate;
						}
						else if (filter.rule == FilterRule.LowerThanValue) {
							return firstLoginDate < refDate;
						}
						else if (filter.rule == FilterRule.LowerOrEqualValue) {
							return firstLoginDate <= refDate;
						}
						else {
							return firstLoginDate.Equals(refDate);
						}
					}
				}
				
				return false;
			}
			// LAST LOGIN
			else if (filter.type == PlayFabPlayerFilterType.LastLogin)
			{
				// This compares the fetched current time, not a stored last-login date, with the
				// reference date.
				DateTime refDate;
				if (DateTime.TryParse(filter.value, out refDate)) {

					if (filter.rule == FilterRule.HigherThanValue) {
						return currentDate > refDate;
					}
					else if (filter.rule == FilterRule.HigherOrEqualValue) {
						return currentDate >= refDate;
					}
					else if (filter.rule == FilterRule.LowerThanValue) {
						return currentDate < refDate;
					}
					else if (filter.rule == FilterRule.LowerOrEqualValue) {
						return currentDate <= refDate;
					}
					else {
						return currentDate.Equals(refDate);
					}
				}
				return false;
			}
			// DAYS SINCE FIRST LOGIN
			else if (filter.type == PlayFabPlayerFilterType.DaysSinceFirstLogin) {
				if (_delegate != null) {
					DateTime firstLoginDate = _delegate.GetFirstLoginDate();

					// The cast truncates toward zero, so 2.9 days since first login counts as 2.
					int daysSinceFirstLogin = (int)(currentDate - firstLoginDate).TotalDays;
					int refValue;
					if (int.TryParse(filter.value, out refValue)) {
						
						if (filter.rule == FilterRule.HigherThanValue) {
							return daysSinceFirstLogin > refValue;
						}
						else if (filter.rule == FilterRule.HigherOrEqualValue) {
							return daysSinceFirstLogin >= refValue;
						}
						else if (filter.rule == FilterRule.LowerThanValue) {
							return daysSinceFirstLogin < refValue;
						}
						else if (filter.rule == FilterRule.LowerOrEqualValue) {
							return daysSinceFirstLogin <= refValue;
						}
						else {
							return daysSinceFirstLogin == refValue;
						}
					}

				}
				return false;
			}
			else if (filter.type == PlayFabPlayerFilterType.Platform) {
				
				// Lower-cased names select broad categories. Any other value goes in its original
				// case to ToRunTimePlatform and must equal Application.platform.
				string platformStr = filter.value.ToLower();
				if (platformStr.Equals("console")) {
					return Application.isConsolePlatform;
				}
				else if (platformStr.Equals("handheld") || (platformStr.Equals("mobile"))) {
					return Application.isMobilePlatform;
				}
				else if (platformStr.Equals("web")) {
					return Application.isWebPlayer;
				}
				else {
					RuntimePlatform platform = PlayFabPlayerFilterExtensions.ToRunTimePlatform(filter.value);
					return platform == Application.platform;
				}
				
			}
			else if (filter.type == PlayFabPlayerFilterType.DeviceType) {
				
				string deviceStr = filter.value.ToLower();
				if (deviceStr.Equals("handheld") || deviceStr.Equals("mobile")) {
					return SystemInfo.deviceType == DeviceType.Handheld;
				}
				else if (deviceStr.Equals("console")) {
					return SystemInfo.deviceType == DeviceType.Console;
				}
				else if (deviceStr.Equals("desktop") || deviceStr.Equals("pc")) {
					return SystemInfo.deviceType == DeviceType.Desktop;
				}
				else {
					// An unrecognized device value matches only when Unity reports
					// DeviceType.Unknown.
					return SystemInfo.deviceType == DeviceType.Unknown;
				}

			}
			else if (filter.type == PlayFabPlayerFilterType.PurchaseCount) {
				if (_delegate != null) {

					int userPurchaseCount = _delegate.GetPurchaseCount();
					int refValue;
					if (int.TryParse(filter.value, out refValue)) {
						if (filter.rule == FilterRule.HigherThanValue) {
							return userPurchaseCount > refValue;
						}
						else if (filter.rule == FilterRule.HigherOrEqualValue) {
							return userPurchaseCount >= refValue;
						}
						else if (filter.rule == FilterRule.LowerThanValue) {
							return userPurchaseCount < refValue;
						}
						else if (filter.rule == FilterRule.LowerOrEqualValue) {
							return userPurchaseCount <= refValue;
						}
						else {
							return userPurchaseCount == refValue;
						}
					}

				}
				return false;
			}


			return false;
		}

		#endregion

		///////////////////////////////////////////////////////////////////////////

		private bool MeetsMinimumVersionRequirement(Dictionary<string, object> data) {
			// Check for minimum app version
			object obj;
			// Compares dotted version parts left to right, and the first differing numeric pair
			// decides. Parts the current version lacks and non-numeric parts are skipped. For
			// example, min "1.10.0" against "1.9.3" fails because 10 > 9, while min "1.2.3"
			// against "1.2" passes. A gift with no min_version is kept.
			if (data.TryGetValue("min_version", out obj)) {
				string minVersion = obj.ToString();
				string[] minVersionParts = minVersion.Split('.');
				string[] currentVersionParts = Application.version.Split('.');
				
				for (int i = 0; i < minVersionParts.Length; i++) {
					int minPart;
					int currentPart;
					if (i < currentVersionParts.Length && int.TryParse(minVersionParts[i], out minPart) && int.TryParse(currentVersionParts[i], out currentPart)) {
						if ( minPart > currentPart ) {
							return false;
						}
						else if ( currentPart > minPart ) {
							return true;
						}
					}
				}
			}

			return true;
		}

		private bool IsOnline() {
			// Only a verified connection counts as online. Any other reachability state makes
			// FetchClaimableGifts report the device as offline.
			return (_reachability.status == InternetReachabilityVerifier.Status.NetVerified);
		}
	}
}
