/*
 * Demo controller that wires the game's singleton managers together and exposes public actions,
 * each of which makes one backend, purchase, Facebook, save or UI call. Awake caches the managers,
 * makes the PlayFab manager the purchase validator and registers this object for sync events and
 * as the sync delegate, so a save conflict reaches ResolveConflict. Fetch actions pass a success
 * callback that logs results or assigns sprites to the linked Image fields, and null for the
 * failure callback. SaveData reads the save slot chosen by the sync manager, so it depends on
 * Awake having run first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Lanretor.Data;
using Lanretor.PlayFab;
using Lanretor.Social;
using Lanretor.Util;
using Lanretor.Monetization;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Facebook.Unity;

public class GameManagerDemo : BaseBehaviour, IPlayFabSyncDelegate, IPlayFabGiftDelegate {

	/// <summary>
	/// Cached in Awake; every action and the SaveData property go through these fields, so calling
	/// them before Awake throws NullReferenceException.
	/// </summary>
	private PlayFabManager _playFabManager;
	private PurchaseManager _purchaseManager;
	private FacebookManager _facebookManager;
	private DataManager _dataManager;
	private PlayFabSyncManager _syncManager;

	#region DELEGATES

	#endregion

	#region COMPONENTS

	public PlayFabMoreGamesManager moreGamesManager;

	public PlayFabAdManager adManager;

    public Image profilePicture;
    public List<Image> profilePictures;
	public List<Text> profileTexts;

	/// <summary>
	/// Filled by FetchMoreGames with the icons of the first three listed games; icons of later
	/// entries are fetched but not shown.
	/// </summary>
	public Image icon1;
	public Image icon2;
	public Image icon3;
	public Image ad;

	#endregion

	#region DATA

	

	#endregion

	#region PROPERTIES

	public SaveDataDemo SaveData {
		// Looked up again on every access, so ModifyData reads the slot twice; the cast throws
		// InvalidCastException if the slot holds a different PlayFabData type.
		get { return (SaveDataDemo)_dataManager.GetSaveData (_syncManager.saveDataSlot); }
	}

	#endregion

	#region ACTIONS

	#endregion

	#region SYSTEM

	protected void Awake () {

		_playFabManager = SingletonBehaviour<PlayFabManager>.Instance;

		_purchaseManager = SingletonBehaviour<PurchaseManager>.Instance;

		_facebookManager = SingletonBehaviour<FacebookManager>.Instance;

		_dataManager = SingletonBehaviour<DataManager>.Instance;

		_syncManager = SingletonBehaviour<PlayFabSyncManager>.Instance;

		// The purchase manager is given the PlayFab manager as its Validator before any purchase
		// is started from this object.
		_purchaseManager.Validator = _playFabManager;

		_syncManager.Initialized += OnSyncManagerInit;
		_syncManager.Synced += OnSyncManagerSync;
		// Becoming the sync delegate makes this object's ResolveConflict the handler for
		// local/cloud conflicts.
		_syncManager.Delegate = this;

        // a and c both hold 10 and b holds 20, so the printed lines show how == and != treat two
        // separate instances with equal values.
        EncryptedInt a = new EncryptedInt(10);

		EncryptedInt b = new EncryptedInt (20);
		EncryptedInt c = new EncryptedInt (10);

		if (a == b) {
			Print ("a is equal to b");
		} else {
			Print ("a is not equal to b");
		}

		if (a == c) {
			Print ("a is equal to c");
		} else {
			Print ("a is not equal to c");
		}

		if (b != c) {
			Print ("b is not equal to c");
		} else {
			Print ("b is equal to c");
		}
	}

	private void OnSyncManagerInit (PlayFabSyncManager manager) {

	}

	private void OnSyncManagerSync (PlayFabSyncManager manager) {
        
	}

	#endregion

	# region PUBLIC METHODS

	public void LoadScene () {
		// Additive mode keeps the current scene loaded under "Two"; LoadSceneOne removes "Two"
		// again.
		SceneManager.LoadScene ("Two", LoadSceneMode.Additive);
	}

	public void LoadSceneOne () {
		SceneManager.UnloadScene ("Two");
	}

	public void Save () {
		_syncManager.SaveAndSync ();
	}

	private IEnumerator SyncALot () {
		// Yielding null between calls gives exactly one SaveAndSync per frame until the coroutine
		// is stopped.
		while (true) {
			_syncManager.SaveAndSync ();
			yield return null;
		}
	}

	public void ModifyData () {
		// The int overload of Random.Range excludes the maximum, so the value is 0 to 99999; the
		// Coins setter only notifies when the value changes.
		SaveData.Coins = Random.Range (0, 100000);
		Print ("Setting random coins to: " + SaveData.Coins);
	}

	/// <summary>
	/// Both timestamps are only logged; the answer goes back through the resolution callback, and
	/// here it always keeps the cloud copy over local data.
	/// </summary>
	public void ResolveConflict (PlayFabData localData, PlayFabData cloudData, System.Action<PlayFabSyncResolution> resolution) {

		Print ("local data: " + localData.DataTimestamp);
		Print ("cloud data: " + cloudData.DataTimestamp);

		resolution (PlayFabSyncResolution.OverwriteLocalAndKeepCloud);
	}

	public void PurchaseProduct (int productNumber) {
		// productNumber is a position in the purchase manager's Products list; the product's
		// definition id is what gets purchased.
		_purchaseManager.Purchase (_purchaseManager.Products[productNumber].definition.id);
	}

    public void FetchProfilePicture () {
        _playFabManager.FetchProfilePicture (SingletonBehaviour<PlayFabManager>.Instance.PlayFabId, 100, 100, 
            delegate(PlayFabManager playfabManager, Texture2D texture) {
			// The rect matches the requested 100x100 size and the pivot is the bottom-left corner.
			profilePicture.sprite = Sprite.Create (texture, new Rect(0.0f, 0.0f, 100f, 100f), new Vector2(0.0f, 0.0f));
            }, null);
			
		_playFabManager.FetchProfileName (SingletonBehaviour<PlayFabManager>.Instance.PlayFabId, 
        delegate (PlayFabManager p, string name) {
			Debug.Log("the name fetched: " + name);
        }, null);
    }

	public void PrintFriends () {
		_playFabManager.FetchFriendsList (

			delegate (PlayFabManager _, System.Collections.Generic.List<PlayFab.ClientModels.FriendInfo> friends) {
				foreach (var friend in friends) {
					Print("The friend: " + friend.FriendPlayFabId);
				}
			}, null
		);
	}

	public void PrintInvitableFriends () {
		_facebookManager.FetchInvitableFriendsForCurrentUser (
		
			delegate (FacebookManager _, System.Collections.Generic.List<FacebookInvitableFriend> friends) {
				foreach (FacebookInvitableFriend friend in friends) {
					Print ("(" + friend.id + ") " + friend.name);
				}
			}, null
		);
	}

	public void PrintNews () {
		_playFabManager.FetchNews (10, 
			delegate (PlayFabManager _, System.Collections.Generic.List<PlayFab.ClientModels.TitleNewsItem> newsItems) {
				foreach (var news in newsItems) {
					Print ("The title: " + news.Title);
					Print ("The body: " + news.Body);
				}
			}, null
		);
	}

	public void PrintTime () {
		_playFabManager.FetchTime (
			
			delegate (PlayFabManager _, System.DateTime time) {
				Print ("The time is: " + time);
			}, null
		);
	}

	public void FetchMoreGames () {
		SingletonBehaviour<PlayFabMoreGamesManager>.Instance.FetchGamesList (

            delegate (PlayFabMoreGamesManager _, System.Collections.Generic.List<PlayFabMoreGamesEntry> games) {

				int count = 0;

				Print ("the count: " + games.Count);

				foreach (PlayFabMoreGamesEntry game in games) {
	                // Copying the counter per iteration gives each icon callback its own number:
	                // the first game gets 1, the second 2, so each icon lands in the right Image
	                // whatever order the fetches finish in.
	                int counter = ++count;
                    Print("The game: " + game.name);
					SingletonBehaviour<PlayFabMoreGamesManager>.Instance.FetchIcon (game, delegate(PlayFabMoreGamesManager _, Texture2D texture) {
						if (counter == 1) {
							icon1.sprite = Sprite.Create (texture, new Rect (0.0f, 0.0f, texture.width, texture.height), new Vector2 (0.0f, 0.0f));
						} else if (counter == 2) {
							icon2.sprite = Sprite.Create (texture, new Rect (0.0f, 0.0f, texture.width, texture.height), new Vector2 (0.0f, 0.0f));
						} else if (counter == 3) {
							icon3.sprite = Sprite.Create (texture, new Rect (0.0f, 0.0f, texture.width, texture.height), new Vector2 (0.0f, 0.0f));
						}

					}, null);
                }
			}, null
		);
	}

	public void ShowAd () {

		SingletonBehaviour<PlayFabAdManager>.Instance.FetchImageAd (
		    delegate(PlayFabAdManager _, PlayFabImageAd imageAd) {
			    Texture2D texture = imageAd.image;
			    // The sprite covers the whole ad texture with a bottom-left pivot.
			    ad.sprite = Sprite.Create (texture, new Rect (0.0f, 0.0f, texture.width, texture.height), new Vector2 (0.0f, 0.0f));
		    }, null
		);
	}

    public void FetchGifts () {
        // Set before fetching so the gift manager can query this object's GetPlayFabId,
        // GetPurchaseCount and GetFirstLoginDate.
        SingletonBehaviour<PlayFabGiftManager>.Instance.Delegate = this; 

        SingletonBehaviour<PlayFabGiftManager>.Instance.FetchClaimableGifts(
        
            delegate(PlayFabGiftManager _, System.DateTime date, List<PlayFabGift> gifts) {
                foreach (PlayFabGift gift in gifts) {
                    Print("The gift: " + gift.title);
                }
            }, null
        );
    }

    public bool HasClaimedGift (string giftID) {
        // Always false, so every gift id is reported as not yet claimed.
        return false;
    }

    #region PLAYFAB GIFT DELEGATE
    
    public string GetPlayFabId () {
        return SingletonBehaviour<PlayFabManager>.Instance.PlayFabId;
    }

    public int GetPurchaseCount () {
        // A purchase count of 0 and a first login date equal to the current local time are what
        // the gift manager sees.
        return 0;
    }

    public System.DateTime GetFirstLoginDate () {
        return System.DateTime.Now;
    }

    #endregion

	#endregion

	#region COROUTINES

	#endregion

	#region PRIVATE METHODS

	#endregion
	
}
