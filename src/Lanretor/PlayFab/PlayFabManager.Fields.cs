/*
 * Holds the state, events and settings of a singleton Unity component that signs the player into
 * PlayFab and passes results on to listeners. The login callbacks fill the session ticket, PlayFab
 * id and Facebook id, while device details are read live from SystemInfo. Every public event uses
 * an add accessor that removes the handler before adding it. Three fields form a one-slot queue
 * for user data writes, and a list holds purchases that arrive while the player is logged out.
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
using System.Collections.Generic;

namespace Lanretor.PlayFab
{
	[AddComponentMenu("Lanretor/Managers/PlayFab Manager")]
	public partial class PlayFabManager : SingletonBehaviour<PlayFabManager>, IPurchaseValidator
	{
		/// <summary>
		/// Copied from PlayFabSettings in SingleAwake and sent as TitleId in both login requests.
		/// </summary>
		private string _titleId;

		/// <summary>
		/// Supplies the user data payload and its metadata. When it is null, the private getters
		/// fall back to DateTime.Now, Application.version, "0", version 0 and a null dictionary.
		/// </summary>
		private IPlayFabDataSource _dataSource;

		public IPlayFabDataSource DataSource {
			get {
				return _dataSource;
			}
			set {
				_dataSource = value;
			}
		}

		/// <summary>
		/// Set only by the login success callbacks, so it is null until the first successful login.
		/// </summary>
		private string _sessionTicket;

		public string SessionTicket {
			get {
				return _sessionTicket;
			}
		}

		private string _playFabId;

		public string PlayFabId {
			get {
				return _playFabId;
			}
		}

		/// <summary>
		/// Set to the Facebook token's user id after a Facebook login or link, and to an empty
		/// string after a device id login or a Facebook logout.
		/// </summary>
		private string _facebookId;

		public string FacebookId {
			get {
				return _facebookId;
			}
		}

		public string DeviceId {
			get {
				return SystemInfo.deviceUniqueIdentifier;
			}
		}

		public string OperatingSystem {
			get {
				return SystemInfo.operatingSystem;
			}
		}

		public string DeviceModel {
			get {
				return SystemInfo.deviceModel;
			}
		}

		public bool IsLoggedIn {
			get {
				return PlayFabClientAPI.IsClientLoggedIn();
			}
		}

		// Logs in with Device Id and gets user data if available
		public bool logInOnStart = true;

		/// <summary>
		/// LoggedIn listeners receive the user data dictionary and its version, or null and 0 when
		/// the login result carried no user data or the login finished by linking.
		/// </summary>
		private Action<PlayFabManager, Dictionary<string, UserDataRecord>, uint> _loggedIn;

		/// <summary>
		/// Removing before adding means a delegate is registered at most once, so subscribing the
		/// same handler twice still calls it only once per event. The public events below follow
		/// the same pattern.
		/// </summary>
		public event Action<PlayFabManager, Dictionary<string, UserDataRecord>, uint> LoggedIn {
			add {
				_loggedIn -= value;
				_loggedIn += value;
			}
			remove {
				_loggedIn -= value;
			}
		}

		private Action<PlayFabManager, string> _failedToLogIn;

		public event Action<PlayFabManager, string> FailedToLogIn {
			add {
				_failedToLogIn -= value;
				_failedToLogIn += value;
			}
			remove {
				_failedToLogIn -= value;
			}
		}

		private Action<PlayFabManager, UserAccountInfo> _fetchedAccountInfo;

		public event Action<PlayFabManager, UserAccountInfo> FetchedAccountInfo {
			add {
				_fetchedAccountInfo -= value;
				_fetchedAccountInfo += value;
			}
			remove {
				_fetchedAccountInfo -= value;
			}
		}

		private Action<PlayFabManager, Dictionary<string, UserDataRecord>, uint> _fetchedUserData;

		public event Action<PlayFabManager, Dictionary<string, UserDataRecord>, uint> FetchedUserData {
			add {
				_fetchedUserData -= value;
				_fetchedUserData += value;
			}
			remove {
				_fetchedUserData -= value;
			}
		}

		private Action<PlayFabManager, uint> _updatedUserData;

		public event Action<PlayFabManager, uint> UpdatedUserData {
			add {
				_updatedUserData -= value;
				_updatedUserData += value;
			}
			remove {
				_updatedUserData -= value;
			}
		}
		
		private Action<PlayFabManager, List<PlayerLeaderboardEntry>> _fetchedLeaderboardScores;
		
		public event Action<PlayFabManager, List<PlayerLeaderboardEntry>> FetchedLeaderboardScores {
			add {
				_fetchedLeaderboardScores -= value;
				_fetchedLeaderboardScores += value;
			}
			remove {
				_fetchedLeaderboardScores -= value;
			}
		}

		private event Action<Product, Lanretor.Monetization.ValidationResult> _validatedPurchase;

		public FacebookManager facebookManager;
		
		public PurchaseManager purchaseManager;

		private SharedConfiguration _sharedConfiguration;

		/// <summary>
		/// Purchases that ValidatePurchase received while logged out. ValidatePendingPurchases
		/// replays them after a login and then empties the list.
		/// </summary>
		private List<PendingPurchase> _pendingPurchases;

		/// <summary>
		/// True from the moment an UpdateUserData request is sent until its success or error
		/// callback runs.
		/// </summary>
		private bool _isUpdatingUserData;

		private bool _hasQueuedUpdateUserData;

		/// <summary>
		/// One-slot queue: a newer update that arrives during a request overwrites any update
		/// already waiting.
		/// </summary>
		private UpdateUserDataOperation _queuedUpdateUserDataOperation;

		public bool IsUpdatingUserData {
			get {
				return _isUpdatingUserData;
			}
		}

		/// <summary>
		/// Keeps the product together with its caller's callback, so the result of a deferred
		/// validation still reaches the caller that asked for it.
		/// </summary>
		private struct PendingPurchase {
			public Product purchasedProduct;
			public Action<Product, Lanretor.Monetization.ValidationResult> callback;

			public PendingPurchase(Product purchasedProduct, Action<Product, Lanretor.Monetization.ValidationResult> callback) {
				this.purchasedProduct = purchasedProduct;
				this.callback = callback;
			}
		}
	}
}
