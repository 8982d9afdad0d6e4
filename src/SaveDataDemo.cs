/*
 * Player save data built on PlayFabData, keeping coins, dailies, membership and power-up counts in
 * EncryptedInt wrappers. Init sets the defaults and three power-ups. GetUserData flattens coins,
 * power-ups and settings into string key/value pairs, with JSON for the nested parts, and
 * IngestUserData reads those same keys back, skipping any that are missing. DailiesEarned,
 * MembershipType, the restock timer and characters are not part of that dictionary. The integer
 * setters notify only on a real change.
 */
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;
using Lanretor.PlayFab;
using Lanretor.Util;
using PlayFab.ClientModels;
using Facebook.Unity;

[System.Serializable]
public class SaveDataDemo : PlayFabData {

	private EncryptedInt _coins;

	//number of daily rewards user has claimed
	private EncryptedInt _dailesEarned;

	private EncryptedInt _membershipType;

    //coin timer count up to restock
    private float _coinRestockTimer;

	//power-ups
	private List<EncryptedInt> _powerUps;

	private bool _isMusicEnabled;
	private bool _isSFXEnabled;

	private List<FieldDataDemo> _characters;

	///////////////////////////////
	//
	//PROPERTIES
	//

	public int Coins {

        get {
			return _coins.Value;
        }

        set {
			
			if (value != _coins.Value) {
				
				_coins.Value = value;

				// Inside the setter the method name is "set_Coins"; Substring(4) strips "set_" so
				// the notification carries "Coins".
				NotifyPropertyChanged (System.Reflection.MethodBase.GetCurrentMethod().Name.Substring(4));
			}
        }
    }

	public int DailiesEarned {

		get {
			return _dailesEarned.Value;
		}

		set {

			if (value != _dailesEarned.Value) {

				_dailesEarned.Value = value;

				NotifyPropertyChanged (System.Reflection.MethodBase.GetCurrentMethod().Name.Substring(4));
			}
		}
	}

	public int MembershipType {

		get {
			return _membershipType.Value;
		}

		set {

			if (value != _membershipType.Value) {

				_membershipType.Value = value;

				NotifyPropertyChanged (System.Reflection.MethodBase.GetCurrentMethod().Name.Substring(4));
			}
		}
	}

    public float CoinRestockTimer {

        get {
			return _coinRestockTimer;
        }

        set {
            
			// Unlike the integer properties, this setter and the two bool setters raise no change
			// notification.
			if (value != _coinRestockTimer) {
				
				_coinRestockTimer = value;
			}
        }
    }

	public List<EncryptedInt> PowerUps {
		get {
			// Returns the live list, so changes made through it alter the save data with no
			// notification.
			return _powerUps;
		}
	}

	public int GetPowerUp (int powerUpNumber) {
			
		// Valid indices after Init are 0 to 2; anything else throws ArgumentOutOfRangeException
		// from the list indexer.
		return _powerUps [powerUpNumber].Value;
	}

	public void SetPowerUp (int powerUpNumber, int value) {
		
		EncryptedInt powerUp = _powerUps [powerUpNumber];

		powerUp.Value = value;

	}

	public bool IsMusicEnabled {
		get {
			return _isMusicEnabled;
		}
		set {

			if (value != _isMusicEnabled) {

				_isMusicEnabled = value;
			}
		}
	}

	public bool IsSFXEnabled {
		get {
			return _isSFXEnabled;
		}
		set {

			if (value != _isSFXEnabled) {

				_isSFXEnabled = value;
			}
		}
	}
		

	public List<FieldDataDemo> Characters {
		 get {
			 return _characters;
		 }
	}
		


	///////////////////////////////
	// METHODS
	//

	protected override void Init () {
        
		Debug.Log ("Initializing save data with default values");

		_coins = new EncryptedInt(0);
		_powerUps = new List<EncryptedInt>();

		_isMusicEnabled = true;
		_isSFXEnabled = true;

		_dailesEarned = new EncryptedInt(0);
		_membershipType = new EncryptedInt(0);

        AddDemoData();
	}

    private void AddDemoData () {

        // The order fixes the indices: 0 holds 10, 1 holds 5 and 2 holds 12, and these indices
        // become the JSON keys.
        _powerUps.Add(new EncryptedInt(10));
        _powerUps.Add(new EncryptedInt(5));
        _powerUps.Add(new EncryptedInt(12));
    }

    private string GetPowerUpsJSON () {

		Dictionary<string, int> data = new Dictionary<string,int>();

		int powerUpIndex = 0;

		foreach (EncryptedInt powerUp in _powerUps) {			
			// Keys are list positions as strings: the defaults serialize to {"0":10,"1":5,"2":12}.
			data.Add(System.Convert.ToString(powerUpIndex), powerUp.Value);
			powerUpIndex += 1;
		}
        
        return Json.Serialize(data);
    }

    private void IngestPowerUpsJSON (string jsonString) {
        
		var data = Json.Deserialize(jsonString) as Dictionary<string, object>;

		Debug.Log ("the type is: " + data.GetType());
    
		foreach(KeyValuePair<string, object> entry in data) {
			Debug.Log ("the key: " + entry.Key + " qty: " + entry.Value);

			// Each key is turned back into a list index, so a key at or beyond the list's count
			// throws instead of growing the list; Convert.ToInt32 turns the parsed number into an
			// int.
			_powerUps[System.Convert.ToInt32(entry.Key)].Value = System.Convert.ToInt32 (entry.Value);
		}
    }

	private string GetSettingsJSON () {

		Dictionary<string, int> data = new Dictionary<string,int>();

		// Convert.ToInt32 maps true to 1 and false to 0, so the defaults give {"music":1,"sfx":1}.
		data.Add ("music", System.Convert.ToInt32(_isMusicEnabled));
		data.Add ("sfx", System.Convert.ToInt32(_isSFXEnabled));

		return Json.Serialize (data);
	}

	private void IngestSettingsJSON (string jsonString) {

		Debug.Log ("HERE");

		var data = Json.Deserialize(jsonString) as Dictionary<string, object>;

		foreach(KeyValuePair<string, object> entry in data) {
			Debug.Log ("the key: " + entry.Key + " qty: " + entry.Value);
		}

		// Any nonzero number converts to true; a missing "music" or "sfx" key throws
		// KeyNotFoundException.
		_isMusicEnabled = System.Convert.ToBoolean (data ["music"]);
		_isSFXEnabled = System.Convert.ToBoolean (data ["sfx"]);
	}

	private string GetCharactersJSON () {

		List<string> chars = new List<string> ();

		foreach (FieldDataDemo fd in _characters) {
			// Each character contributes its SerializedValue, giving a JSON array of strings in
			// list order.
			chars.Add (fd.SerializedValue);
		}

		return Json.Serialize (chars);
	}

	private void IngestCharactersJSON (string jsonString) {

		var data = Json.Deserialize(jsonString) as List<string>;

		int i = 0;

		// Strings are written into existing characters by position; more strings than characters
		// throws ArgumentOutOfRangeException.
		foreach (string ser in data) {
			FieldDataDemo fd = _characters [i];

			fd.Deserialize (ser);

			i += 1;
		}
			
		var jsonData = Json.Deserialize(jsonString) as Dictionary<string, object>;
	}

	public override Dictionary<string, string> GetUserData () {
		// These keys must match the ones read in IngestUserData.
		return new Dictionary<string, string>() {
			{ "Coins", _coins.Value.ToString() },
			{ "PowerUps", GetPowerUpsJSON() },
			{ "Settings", GetSettingsJSON() }
		};
	}

	public override void IngestUserData (Dictionary<string, UserDataRecord> userData) {

		// The base ingest runs before this class reads its own keys.
		base.IngestUserData (userData);

		UserDataRecord coins;
		// TryGetValue leaves the current value, such as the Init default, in place when a key is
		// absent.
		if (userData.TryGetValue("Coins", out coins)) {
			_coins.Value = System.Convert.ToInt32 (coins.Value);
        };

		UserDataRecord powerUps;
		if (userData.TryGetValue("PowerUps", out powerUps)) {
			IngestPowerUpsJSON (powerUps.Value);
        };

		UserDataRecord settings;
		if (userData.TryGetValue("Settings", out settings)) {
			IngestSettingsJSON (settings.Value);
        };
	}

    protected override void PreSerialize () {

		// The base step runs first; the rest only logs values.
		base.PreSerialize();

		Debug.Log ("the coins: " + this.Coins);
		Debug.Log ("the dailies: " + this.DailiesEarned);
		Debug.Log ("the membership: " + this.MembershipType);
    }

	protected override void PostDeserialize () {

		base.PostDeserialize ();

		Debug.Log("Save data deserialized");     

		Debug.Log ("Coins: " + _coins.Value);
        
		Debug.Log ("PowerUps:");

        foreach (EncryptedInt powerUp in _powerUps) {
            Debug.Log("Qty: " + powerUp);
        }

        Debug.Log("Coins Timer: " + _coinRestockTimer);

		Debug.Log("Music Enabled: " + _isMusicEnabled);

		Debug.Log("SFX Enabled: " + _isSFXEnabled);
	}
}
