/*
 * Holds one player's saved game state and keeps it in step with two stores: binary serialization
 * of this object, and a PlayFab user-data record. Property setters and Add/Set methods change the
 * backing fields and call NotifyPropertyChanged. Power-up and stat values live in Hashtables that
 * the serializer skips, so PreSerialize writes them out as JSON strings and PostDeserialize reads
 * them back, with separate handling by DataModelVersion. For the cloud, GetUserData turns state
 * into a string map of plain values and JSON, IngestUserData applies such a map back onto local
 * state, and Equals compares a fetched map with local state to detect sync conflicts.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Reflection;
using System.Runtime.Serialization;
using Lanretor.Util;
using Lanretor.PlayFab;
using PlayFab.ClientModels;
using MiniJSON;

/// <summary>
/// Fields marked OptionalField with a VersionAdded are ones that older serialized data may lack; on
/// load they keep their default value, and PostDeserialize fills in the gaps it knows about.
/// </summary>
[Serializable]
public class PlayerData : PlayFabData {

	private TimeSpan	_totalTimePlayed;
	private DateTime	_lastActiveSessionTime;
	private float		_lerpTime;

	/// <summary>
	/// Coin count kept in an EncryptedInt and read through its Value; the Coins setter writes into
	/// this existing wrapper rather than replacing it.
	/// </summary>
	private EncryptedInt	_coins;
	private float			_coinRestockTimer;
	/// <summary>
	/// Keyed by PowerupType names, with EncryptedInt values; it is not written by the serializer,
	/// so its contents travel through _powerupsString.
	/// </summary>
	[NonSerialized]
	private Hashtable		_powerUpValues;	
	/// <summary>
	/// JSON snapshot of _powerUpValues, filled by PreSerialize and read by PostDeserialize for any
	/// data model version other than "1".
	/// </summary>
	[OptionalField(VersionAdded = 2)]
	private string 			_powerupsString;
	/// <summary>
	/// Read only in PostDeserialize when the version is "1", where list position i becomes
	/// PowerupType i.
	/// </summary>
	private	List<EncryptedInt> _powerUps; // deprecated, but kept as a serialized field so version 1 data still loads

	private List<ItemSpawnData> _craneItems;
	/// <summary>
	/// Data below version 5 has no such field, so PostDeserialize gives it a fresh empty list.
	/// </summary>
	[OptionalField(VersionAdded = 5)]
	private List<ItemSpawnData> _foodCraneItems;
	private List<ItemSpawnData> _coinDozerItems;

	private List<CollectedPrize> _collectedPrizes;

	/// <summary>
	/// One entry per RewardType name, built in Init; each entry is addressed by the RewardType's
	/// integer value, so the enum's values must run 0, 1, 2 and so on to line up with list
	/// positions.
	/// </summary>
	private	List<EncryptedInt>	_gameRewards;
	private EncryptedInt	_dailiesEarned;
	private DateTime		_dailyRewardClaimDate;
	private EncryptedInt	_membershipType;
	private DateTime 		_membershipStartDate;
	private DateTime		_membershipRewardClaimDate;

	/// <summary>
	/// Keyed by arbitrary stat strings; unlike the power-up table it starts empty, and it reaches
	/// serialized data only through _statsString.
	/// </summary>
	[NonSerialized]
	private Hashtable		_statValues;
	[OptionalField(VersionAdded = 2)]
	private string			_statsString;

	private bool _isMusicEnabled;
	private bool _isSFXEnabled;
	[OptionalField(VersionAdded = 2)]
	private bool _hasPurchasedInApp;
	[OptionalField(VersionAdded = 3)]
	private string _reviewedVersion;
	
	[OptionalField(VersionAdded = 3)]
	private int _languageSetting;
	
	[OptionalField(VersionAdded = 3)]
	private BundleItem _lastBundleShown;
	[OptionalField(VersionAdded = 3)]
	private List<PurchasedBundleItem> _purchasedBundleItems;

	[OptionalField(VersionAdded = 4)]
	private int _lastGamePlayed;
	
	[OptionalField(VersionAdded = 6)]
	private int _bootCount;
	
	[OptionalField(VersionAdded = 6)]
	private int _piggyBankCoins;
	
	
#region Properties

	/// <summary>
	/// Each setter in this region follows one pattern: it stores and notifies only when the new
	/// value differs, so assigning the current value raises nothing. The reflected accessor name,
	/// for example set_TotalTimePlayed, with its first four characters cut off gives the property
	/// name TotalTimePlayed.
	/// </summary>
	public TimeSpan TotalTimePlayed {
		get { return _totalTimePlayed; }
		set 
		{
			if (value != _totalTimePlayed)
			{
				_totalTimePlayed = value;
				NotifyPropertyChanged( MethodInfo.GetCurrentMethod().Name.Substring(4) );
			}
		}
	}
	
	public DateTime LastActiveSessionTime {
		get { return _lastActiveSessionTime; }
		set 
		{
			if (value != _lastActiveSessionTime)
			{
				_lastActiveSessionTime = value;
				NotifyPropertyChanged( MethodInfo.GetCurrentMethod().Name.Substring(4) );
			}
		}
	}
	
	public float LerpTime {
		get { return _lerpTime; }
		set
		{
			if (value != _lerpTime)
			{
				_lerpTime = value;
				NotifyPropertyChanged( MethodInfo.GetCurrentMethod().Name.Substring(4) );
			}
		}
	}
	
	// COINS
	public int Coins {
		get { return _coins.Value; }
		set
		{
			if (value != _coins.Value)
			{
				_coins.Value = value;
				NotifyPropertyChanged( MethodInfo.GetCurrentMethod().Name.Substring(4) );
			}
		}
	}
	
	public float CoinRestockTimer {
		get { return _coinRestockTimer; }
		set
		{
			if (value != _coinRestockTimer)
			{
				_coinRestockTimer = value;
				NotifyPropertyChanged( MethodInfo.GetCurrentMethod().Name.Substring(4) );
			}
		}
	}
	
	// POWER UPS
	public int GetPowerUp(PowerupType type) 
	{
		// The key is the enum name, not its number; a name missing from the table reads as 0
		// instead of throwing.
		if(!_powerUpValues.ContainsKey( Enum.GetName(typeof(PowerupType), type) ))
			return 0;
		
		return ((EncryptedInt)_powerUpValues[ Enum.GetName(typeof(PowerupType), type) ]).Value;
	}
	public void SetPowerUp(PowerupType type, int value) 
	{
		// Stores a new wrapper rather than changing the old one.
		_powerUpValues[ Enum.GetName(typeof(PowerupType), type) ] = new EncryptedInt(value);
		NotifyPropertyChanged( MethodInfo.GetCurrentMethod().Name.Substring(4) );
	}
	
	
	// PREDEFINED LEVELS
	public List<ItemSpawnData> CraneItems {
		get { return _craneItems; }
	}
	
	/// <summary>
	/// Captures the item's key and its transform's world position and rotation at the moment of the
	/// call; moving the item afterwards does not change the stored entry.
	/// </summary>
	public void AddCraneItem(BaseItem item) 
	{
		ItemSpawnData itemSpawn = new ItemSpawnData(item.key, item.transform.position, item.transform.rotation);
		_craneItems.Add(itemSpawn);
		NotifyPropertyChanged( MethodInfo.GetCurrentMethod().Name.Substring(4) );
	}
	
	public List<ItemSpawnData> FoodCraneItems {
		get { return _foodCraneItems; }
	}
	
	public void AddFoodCraneItem(BaseItem item) 
	{
		ItemSpawnData itemSpawn = new ItemSpawnData(item.key, item.transform.position, item.transform.rotation);
		_foodCraneItems.Add(itemSpawn);
		NotifyPropertyChanged( MethodInfo.GetCurrentMethod().Name.Substring(4) );
	}
	
	public List<ItemSpawnData> CoinDozerItems {
		get { return _coinDozerItems; }
	}
	
	public void AddCoinDozerItem(BaseItem item) 
	{
		ItemSpawnData itemSpawn = new ItemSpawnData(item.key, item.transform.position, item.transform.rotation);
		_coinDozerItems.Add(itemSpawn);
		NotifyPropertyChanged( MethodInfo.GetCurrentMethod().Name.Substring(4) );
	}

	public List<CollectedPrize> CollectedPrizes {
		get { return _collectedPrizes; }
	}
	
	/// <summary>
	/// Finds the prize by key or creates and appends one, then increments Qty in both cases, so
	/// each key appears in the list at most once.
	/// </summary>
	public void CollectPrize(string prizeKey)
	{
		CollectedPrize prize;
		prize = _collectedPrizes.Find((CollectedPrize p) => p.Key == prizeKey);
		if(prize == null)
		{
			prize = new CollectedPrize(prizeKey);
			_collectedPrizes.Add(prize);
		}
		
		prize.Qty++;
		// Unlike the other notifications here, this one passes the full method name.
		NotifyPropertyChanged( MethodInfo.GetCurrentMethod().Name );
	}
	
	/// <summary>
	/// A linear search by key; IngestCollectedPrizesJSON and Equals also use it.
	/// </summary>
	public bool HasCollectedPrize(string prizeKey)
	{
		return _collectedPrizes.Exists((CollectedPrize prize) => prize.Key == prizeKey);
	}

	
	// REWARDS
	public List<EncryptedInt> GameRewards {
		get { return _gameRewards; }
	}
	
	public RewardState GetGameReward(RewardType rewardType) 
	{
		// The enum's integer value is the list index; a value outside 0 to Count-1 makes the List
		// indexer throw ArgumentOutOfRangeException.
		EncryptedInt reward = _gameRewards[(int)rewardType];
		return (RewardState)reward.Value;
	}
	public void SetGameReward(RewardType rewardType, RewardState rewardState) 
	{
		EncryptedInt reward = _gameRewards[(int)rewardType];
		reward.Value = (int)rewardState;
		NotifyPropertyChanged( MethodInfo.GetCurrentMethod().Name.Substring(4) );
	}
	
	public int GetStat(string key)
	{
		// An unknown stat key reads as 0.
		if(!_statValues.ContainsKey(key))
			return 0;
		
		return ((EncryptedInt)_statValues[key]).Value;
	}
	
	public void SetStat(string key, int value)
	{
		_statValues[key] = new EncryptedInt(value);
		NotifyPropertyChanged( MethodInfo.GetCurrentMethod().Name.Substring(4) );
	}
	
	// SHORTHAND
	public void IncrementStat(string key, int increment)
	{
		// An existing stat is raised in place; a missing key is stored with the increment as its
		// starting value, so IncrementStat("x", 3) on an empty table stores 3. This method calls
		// no NotifyPropertyChanged.
		if(_statValues.ContainsKey(key))
		{
			EncryptedInt value = (EncryptedInt)_statValues[key];
			value.Value += increment;
		}
		else
			_statValues[key] = new EncryptedInt(increment);
	}
	
	public int DailiesEarned {
		get { return _dailiesEarned.Value; }
		set
		{
			if (value != _dailiesEarned.Value)
			{
				_dailiesEarned.Value = value;
				NotifyPropertyChanged( MethodInfo.GetCurrentMethod().Name.Substring(4) );
			}
		}
	}
	
	public DateTime DailyRewardClaimDate {
		get { return _dailyRewardClaimDate; }
		set
		{
			if (value != _dailyRewardClaimDate)
			{
				_dailyRewardClaimDate = value;
				NotifyPropertyChanged( MethodInfo.GetCurrentMethod().Name.Substring(4) );
			}
		}
	}	
	
	public int MembershipType {
		get { return _membershipType.Value; }
		set
		{
			if (value != _membershipType.Value)
			{
				_membershipType.Value = value;
				NotifyPropertyChanged( MethodInfo.GetCurrentMethod().Name.Substring(4) );
			}
		}
	}
	
	public DateTime MembershipStartDate {
		get { return _membershipStartDate; }
		set
		{
			if (value != _membershipStartDate)
			{
				_membershipStartDate = value;
				NotifyPropertyChanged( MethodInfo.GetCurrentMethod().Name.Substring(4) );
			}
		}
	}
	
	public DateTime MembershipRewardClaimDate {
		get { return _membershipRewardClaimDate; }
		set
		{
			if (value != _membershipRewardClaimDate)
			{
				_membershipRewardClaimDate = value;
				NotifyPropertyChanged( MethodInfo.GetCurrentMethod().Name.Substring(4) );
			}
		}
	}
	
	public bool IsMusicEnabled {
		get { return _isMusicEnabled; }
		set
		{
			if (value != _isMusicEnabled)
			{
				_isMusicEnabled = value;
				NotifyPropertyChanged( MethodInfo.GetCurrentMethod().Name.Substring(4) );
			}
		}
	}
	
	public bool IsSFXEnabled {
		get { return _isSFXEnabled; }
		set
		{
			if (value != _isSFXEnabled)
			{
				_isSFXEnabled = value;
				NotifyPropertyChanged( MethodInfo.GetCurrentMethod().Name.Substring(4) );
			}
		}
	}
	
	public bool HasPurchasedInApp {
		get { return _hasPurchasedInApp; }
		set
		{
			if (value != _hasPurchasedInApp)
			{
				_hasPurchasedInApp = value;
				NotifyPropertyChanged( MethodInfo.GetCurrentMethod().Name.Substring(4) );
			}
		}
	}
	
	public string ReviewedVersion {
		get { return _reviewedVersion; }
		set
		{
			if (value != _reviewedVersion)
			{
				_reviewedVersion = value;
				NotifyPropertyChanged( MethodInfo.GetCurrentMethod().Name.Substring(4) );
			}
		}
	}
	
	public int LanguageSetting {
		get { return _languageSetting; }
		set
		{
			if (value != _languageSetting)
			{
				_languageSetting = value;
				NotifyPropertyChanged( MethodInfo.GetCurrentMethod().Name.Substring(4) );
			}
		}
	}
	
	public BundleItem LastBundleShown {
		get { return _lastBundleShown; }
		set
		{
			if (value != _lastBundleShown)
			{
				_lastBundleShown = value;
				NotifyPropertyChanged( MethodInfo.GetCurrentMethod().Name.Substring(4) );
			}
		}
	}
	
	public List<PurchasedBundleItem> PurchasedBundleItems {
		// Returns the live list; only AddPurchasedBundleItem appends with a notification.
		get { return _purchasedBundleItems; }
	}
	
	public void AddPurchasedBundleItem(PurchasedBundleItem bundleItem)
	{
		_purchasedBundleItems.Add(bundleItem);
		NotifyPropertyChanged( MethodInfo.GetCurrentMethod().Name.Substring(4) );
	}
	
	public int LastGamePlayed { 
		get { return _lastGamePlayed; }
		set
		{
			if(value != _lastGamePlayed)
			{
				_lastGamePlayed = value;
				NotifyPropertyChanged( MethodInfo.GetCurrentMethod().Name.Substring(4) );
			}
		}
	}
	
	public int BootCount { 
		get { return _bootCount; }
		set
		{
			if(value != _bootCount)
			{
				_bootCount = value;
				NotifyPropertyChanged( MethodInfo.GetCurrentMethod().Name.Substring(4) );
			}
		}
	}
	
	public int PiggyBankCoins {
		get { return _piggyBankCoins; }
		set
		{
			if(value != _piggyBankCoins)
			{
				_piggyBankCoins = value;
				NotifyPropertyChanged( MethodInfo.GetCurrentMethod().Name.Substring(4) );
			}
		}
	}
	
#endregion

	/// <summary>
	/// Sets the default state: every list is empty, each power-up name starts at 0, there is one 0
	/// reward entry per RewardType, dates are DateTime.MinValue, and music and sound effects are
	/// on.
	/// </summary>
	protected override void Init() 
	{
		_lastActiveSessionTime = DateTime.MinValue;
		_lerpTime = 0;
		_coinRestockTimer = 0;
		_craneItems = new List<ItemSpawnData>();
		_foodCraneItems = new List<ItemSpawnData>();
		_coinDozerItems = new List<ItemSpawnData>();
		_reviewedVersion = String.Empty;
		_languageSetting = 0;
		_purchasedBundleItems = new List<PurchasedBundleItem>();
		_lastGamePlayed = 0;
		_bootCount = 0;
		
		_piggyBankCoins = 0;

		_totalTimePlayed = TimeSpan.Zero;
		
		_coins = new EncryptedInt(0);
		_collectedPrizes = new List<CollectedPrize>();
		
		_statValues = new Hashtable();
		
		_powerUpValues = new Hashtable();
		// Seeding every name means GetPowerUpsJSON writes every power-up type, even ones never
		// set.
		string[] keyNames = Enum.GetNames(typeof(PowerupType));
		foreach(string keyName in keyNames)
			_powerUpValues.Add(keyName, new EncryptedInt(0));
		
		_gameRewards = new List<EncryptedInt>();
		// Counts names rather than values, giving list positions 0 to n-1 that the reward methods
		// index by casting RewardType to int.
		int rewardTypes = Enum.GetNames(typeof(RewardType)).Length;
		for (int i = 0; i < rewardTypes; i++)
		{
			_gameRewards.Add( new EncryptedInt(0) );
		}
		
		_dailiesEarned = new EncryptedInt(0);
		_dailyRewardClaimDate = DateTime.MinValue;
		_membershipType = new EncryptedInt(0);
		_membershipStartDate = DateTime.MinValue;
		_membershipRewardClaimDate = DateTime.MinValue;

		_isMusicEnabled = true;
		_isSFXEnabled = true;
		_hasPurchasedInApp = false;
	}
	
	//////////////////////////////
	// PLAYFAB UPDATE FUNCTIONS //
	//////////////////////////////
	private string GetCollectedPrizesJSON()
	{
		// Maps prize key to quantity. Dictionary.Add would throw on a repeated key, which
		// CollectPrize's find-or-add keeps from happening.
		Dictionary<string,int> collectedPrizes = new Dictionary<string, int>();
		
		foreach (CollectedPrize prize in _collectedPrizes)
		{
			collectedPrizes.Add(prize.Key,prize.Qty);
		}
		
		return Json.Serialize(collectedPrizes);
	}
	
	private void IngestCollectedPrizesJSON(string jsonString)
	{
		Dictionary<string,object> collectedPrizes = Json.Deserialize(jsonString) as Dictionary<string, object>;
		// Clearing first means a local prize absent from the JSON is dropped, and each quantity
		// comes from the JSON instead of being added to the old count.
		_collectedPrizes.Clear();
		
		foreach (KeyValuePair<string,object> pair in collectedPrizes)
		{
			// Skips a key already taken in this pass.
			if(HasCollectedPrize(pair.Key))
				continue;
			
			CollectedPrize prize = new CollectedPrize(pair.Key);
			prize.Qty = Convert.ToInt32(pair.Value);
			_collectedPrizes.Add(prize);
		}
	}
	
	/// <summary>
	/// Builds one JSON object with three sections: GameRewards, which maps each RewardType name to
	/// its state; DailyRewards, holding DailiesEarned and DailyRewardClaimDate; and
	/// MembershipRewards, holding the type and two dates. IngestRewardsJSON and Equals read this
	/// same shape.
	/// </summary>
	private string GetRewardsJSON()
	{
		//reward
		Dictionary<string,Dictionary<string,object>> rewards = new Dictionary<string, Dictionary<string,object>>();
		Dictionary<string,object> gameRewards = new Dictionary<string,object>();
		int count = 0;
		foreach(EncryptedInt reward in _gameRewards)
		{
			// The reward's position in the list is cast back to RewardType for its name, so entry
			// 0 is written under the name of RewardType value 0.
			string key = ((RewardType)count).ToString();
			gameRewards.Add(key,reward.Value);
			count++;
		}
		
		//daily rewards
		Dictionary<string,object> dailyRewards = new Dictionary<string,object>();
		dailyRewards.Add("DailiesEarned",DailiesEarned);
		dailyRewards.Add("DailyRewardClaimDate",DailyRewardClaimDate);		
		//membership rewards
		Dictionary<string,object> membershipRewards = new Dictionary<string,object>();
		membershipRewards.Add("MembershipType",MembershipType);
		membershipRewards.Add("MembershipStartDate",MembershipStartDate);
		membershipRewards.Add("MembershipRewardClaimDate",MembershipRewardClaimDate);
		
		rewards.Add("GameRewards",gameRewards);
		rewards.Add("DailyRewards",dailyRewards);
		rewards.Add("MembershipRewards",membershipRewards);
		
		return Json.Serialize(rewards);
	}
	
	private void IngestRewardsJSON(string jsonString)
	{
		// Each of the three sections is optional; a missing one leaves its local values as they
		// are.
		Dictionary<string,object> rewards = Json.Deserialize(jsonString) as Dictionary<string, object>;
		
		object gameRewardsDict;
		if(rewards.TryGetValue("GameRewards",out gameRewardsDict))
			IngestGameRewards(gameRewardsDict);
		object dailyRewardsDict;
		if(rewards.TryGetValue("DailyRewards",out dailyRewardsDict))
			IngestDailyRewards(dailyRewardsDict);
		object membershipRewardsDict;
		if(rewards.TryGetValue("MembershipRewards",out membershipRewardsDict))
			IngestMembershipRewards(membershipRewardsDict);
	}
	
	private void IngestGameRewards(object jsonDict)
	{
		// Names not defined in RewardType are skipped. A reward missing from the JSON keeps its
		// local state, and a matching one is written into the existing wrapper.
		Dictionary<string,object> gameRewards = jsonDict as Dictionary<string, object>;
		
		foreach (KeyValuePair<string,object> pair in gameRewards)
		{
			if( Enum.IsDefined(typeof(RewardType), pair.Key) )
			{
				RewardType reward = (RewardType)Enum.Parse(typeof(RewardType), pair.Key);
				_gameRewards[(int)reward].Value = Convert.ToInt32(pair.Value);
			}
		}
	}
	
	private void IngestDailyRewards(object jsonDict)
	{
		// Values are assigned through the properties, so a changed value raises its notification.
		Dictionary<string,object> dailyRewards = jsonDict as Dictionary<string, object>;
		
		object dailiesEarned;
		if(dailyRewards.TryGetValue("DailiesEarned", out dailiesEarned))
			DailiesEarned = Convert.ToInt32(dailiesEarned);
		
		object dailyRewardClaimDate;
		if(dailyRewards.TryGetValue("DailyRewardClaimDate", out dailyRewardClaimDate))
			DailyRewardClaimDate = Convert.ToDateTime(dailyRewardClaimDate);
	}
	
	private void IngestMembershipRewards(object jsonDict)
	{
		Dictionary<string,object> membershipRewards = jsonDict as Dictionary<string, object>;
		
		object membershipType;
		if(membershipRewards.TryGetValue("MembershipType", out membershipType))
			MembershipType = Convert.ToInt32(membershipType);

		object membershipStartDate;
		if(membershipRewards.TryGetValue("MembershipStartDate", out membershipStartDate))
			MembershipStartDate = Convert.ToDateTime(membershipStartDate);
		
		object membershipRewardClaimDate;
		if(membershipRewards.TryGetValue("MembershipRewardClaimDate", out membershipRewardClaimDate))
			MembershipRewardClaimDate = Convert.ToDateTime(membershipRewardClaimDate);
	}
	
	private string GetPowerUpsJSON()
	{
		// Hashtable order is not fixed, so the key order in the JSON can vary between calls; only
		// the key/value pairs carry meaning.
		Dictionary<string,int> powerUps = new Dictionary<string, int>();
		
		foreach(DictionaryEntry powerUp in _powerUpValues)
		{
			powerUps.Add((string)powerUp.Key,((EncryptedInt)powerUp.Value).Value);
		}
		
		return Json.Serialize(powerUps);
	}
	
	private void IngestPowerUpsJSON(string jsonString)
	{
		// The table is not cleared. A power-up missing from the JSON keeps its local count, names
		// not in PowerupType are ignored, and each accepted pair goes through SetPowerUp and
		// notifies.
		Dictionary<string,object> powerUps = Json.Deserialize(jsonString) as Dictionary<string, object>;
		
		foreach(KeyValuePair<string,object> pair in powerUps)
		{
			if(Enum.IsDefined(typeof(PowerupType), pair.Key))
			{
				PowerupType powerUp = (PowerupType)Enum.Parse(typeof(PowerupType), pair.Key);
				SetPowerUp(powerUp, Convert.ToInt32(pair.Value));
			}
		}
	}
	
	private string GetStatsJSON()
	{
		// Each value is read through GetStat, so the JSON holds plain integers.
		Dictionary<string,int> statValues = new Dictionary<string, int>();
		
		foreach(string key in _statValues.Keys)
		{
			statValues.Add(key,GetStat(key));
		}
		
		return Json.Serialize(statValues);
	}
	
	private void IngestStatsJSON(string jsonString)
	{
		Dictionary<string,object> statValues = Json.Deserialize(jsonString) as Dictionary<string, object>;
		
		// Replacing the table drops any local stat that is absent from the JSON; values are then
		// written through SetStat, one notification per key.
		_statValues = new Hashtable();
		
		foreach(KeyValuePair<string,object> pair in statValues)
		{
			// Skips a key already taken in this pass.
			if(_statValues.ContainsKey(pair.Key))
				continue;
			
			SetStat(pair.Key, Convert.ToInt32(pair.Value));
		}
	}
	
	private string GetGeneralJSON()
	{
		// Carries only the purchase flag and the piggy bank count; the other settings are not part
		// of the cloud record.
		Dictionary<string,object> general = new Dictionary<string, object>();
		general.Add("HasPurchasedInApp", HasPurchasedInApp);
		general.Add("PiggyBankCoins", PiggyBankCoins);
		
		return Json.Serialize(general);
	}
	
	private void IngestGeneralJSON(string jsonString)
	{
		Dictionary<string,object> general = Json.Deserialize(jsonString) as Dictionary<string, object>;
		
		object hasPurchasedInApp;
		if(general.TryGetValue("HasPurchasedInApp",out hasPurchasedInApp))
			HasPurchasedInApp = Convert.ToBoolean(hasPurchasedInApp);
		
		object piggyBankCoins;
		if(general.TryGetValue("PiggyBankCoins",out piggyBankCoins))
			PiggyBankCoins = Convert.ToInt32(piggyBankCoins);
	}
	
	public override Dictionary<string, string> GetUserData()
	{	
		// Six entries under fixed keys that IngestUserData and Equals also look up: Coins as plain
		// decimal text, the rest as JSON built by the matching Get...JSON method.
		return new Dictionary<string, string>
		{
			{"Coins", Convert.ToString(_coins.Value)},
			{"PowerUps", GetPowerUpsJSON()},
			{"CollectedPrizes", GetCollectedPrizesJSON()},
			{"Rewards", GetRewardsJSON()},
			{"Stats", GetStatsJSON()},
			{"General",GetGeneralJSON()}
		};
	}
	
	public override void IngestUserData(Dictionary<string,UserDataRecord> userData)
	{
		// The base class ingests first; after it, each key present in the record is applied, and
		// an absent key leaves that part of local state alone.
		base.IngestUserData(userData);
		
		UserDataRecord coins;
		if(userData.TryGetValue("Coins",out coins))
			_coins.Value = Convert.ToInt32(coins.Value);
		
		UserDataRecord powerUps;
		if(userData.TryGetValue("PowerUps",out powerUps))
			IngestPowerUpsJSON(powerUps.Value);
		
		UserDataRecord collectedPrizes;
		if(userData.TryGetValue("CollectedPrizes",out collectedPrizes))
			IngestCollectedPrizesJSON(collectedPrizes.Value);
		
		UserDataRecord rewards;
		if(userData.TryGetValue("Rewards",out rewards))
			IngestRewardsJSON(rewards.Value);
		
		UserDataRecord stats;
		if(userData.TryGetValue("Stats",out stats))
			IngestStatsJSON(stats.Value);
		
		UserDataRecord general;
		if(userData.TryGetValue("General",out general))
			IngestGeneralJSON(general.Value);
	}
	
	protected override void PostDeserialize()
	{
		base.PostDeserialize();
		
		// The version is compared as a string here but parsed as a number further down.
		if(DataModelVersion.Equals("1"))
		{
			if(_powerUps != null)
			{
				// Position i in the legacy list becomes PowerupType i; for example, _powerUps[2]
				// sets the power-up whose enum value is 2.
				for(int i = 0; i < _powerUps.Count; i++)
				{
					PowerupType type = (PowerupType)i;
					int value = _powerUps[i].Value;
					SetPowerUp(type, value);
				}
			}
		}
		else
		{
			// These strings are null when the serialized data did not contain them, in which case
			// the tables are not rebuilt from them.
			if(_powerupsString != null)
				IngestPowerUpsJSON(_powerupsString);
			
			if(_statsString != null)
				IngestStatsJSON(_statsString);
		}
		
		// For example, version "3" parses to 3, which is below 5, so the food crane list starts
		// empty.
		if(Convert.ToInt32(DataModelVersion) < 5)
			_foodCraneItems = new List<ItemSpawnData>();
	}
	
	protected override void PreSerialize()
	{	
		// The tables themselves are not serialized, so this must run before each write, or the
		// stored strings would hold stale values.
		_powerupsString = GetPowerUpsJSON();
		_statsString = GetStatsJSON();
	}
	
	
	/////////////////////////
	// SYNCHRONIZING CHECK //
	/////////////////////////
	public override bool Equals(Dictionary<string,UserDataRecord> userData)
	{
		// COINS
		UserDataRecord coins;
		// Compares a fetched cloud record with local state and returns false at the first
		// mismatch, after logging the local and cloud values; a section missing from the record is
		// not checked at all. Coins are compared as integers parsed from the record's text.
		if (userData.TryGetValue("Coins",out coins))
		{
			EncryptedInt coinsEncrypt = new EncryptedInt(0);
			coinsEncrypt.Value = Convert.ToInt32(coins.Value);
			if(_coins.Value != coinsEncrypt.Value)
			{
				Debug.Log("SYNC CONFLICT: Coins not equal!");
				Debug.Log("Local: " + _coins.Value);
				Debug.Log("Cloud: " + coinsEncrypt.Value);
				return false;
			}
		}
		
		//POWERUPS
		UserDataRecord powerUps;
		if(userData.TryGetValue("PowerUps",out powerUps))
		{
			Dictionary<string,object> fetchedPowerUps = Json.Deserialize(powerUps.Value) as Dictionary<string, object>;
			// Each cloud power-up must exist locally with the same count; power-ups that exist
			// only locally are not checked.
			foreach (KeyValuePair<string,object> pair in fetchedPowerUps)
			{
				if(!_powerUpValues.ContainsKey(pair.Key))
				{
					Debug.Log("SYNC CONFLICT: " + pair.Key + "does not exist in local record!");
					return false;
				}
				
				EncryptedInt localPowerupQty = (EncryptedInt)_powerUpValues[pair.Key];
				EncryptedInt fetchedPowerupQty = new EncryptedInt(Convert.ToInt32(pair.Value));
				if(localPowerupQty.Value != fetchedPowerupQty.Value)
				{
					Debug.Log("SYNC CONFLICT: Powerup value for " + pair.Key + " not equal!");
					Debug.Log("Local: " + localPowerupQty.Value);
					Debug.Log("Cloud: " +  fetchedPowerupQty.Value);
					return false;
				}
			}
		}
		
		//COLLECTED PRIZES
		UserDataRecord collectedPrizes;
		if(userData.TryGetValue("CollectedPrizes",out collectedPrizes))
		{
			Dictionary<string,object> fetchedPrizes = Json.Deserialize(collectedPrizes.Value) as Dictionary<string, object>;
			// Only the number of prizes and the presence of each cloud key are checked, not
			// quantities: local {A:1,B:2} against cloud {A:5,B:2} passes.
			if(_collectedPrizes.Count != fetchedPrizes.Count)
			{
				Debug.Log("SYNC CONFLICT: Prize count not equal!");
				Debug.Log("Local: " + _collectedPrizes.Count);
				Debug.Log("Cloud: " + fetchedPrizes.Count);
				return false;
			}
			foreach (KeyValuePair<string,object> pair in fetchedPrizes)
			{
				if(!HasCollectedPrize(pair.Key))
				{
					Debug.Log("SYNC CONFLICT: " + pair.Key + "does not exist in local record!");
					return false;
				}
			}
		}
		
		// REWARD STATE
		UserDataRecord rewards;
		if(userData.TryGetValue("Rewards",out rewards))
		{
			Dictionary<string,object> fetchedRewards = Json.Deserialize(rewards.Value) as Dictionary<string, object>;
			
			// game rewards
			object gameRewardsDict;
			if(fetchedRewards.TryGetValue("GameRewards", out gameRewardsDict))
			{
				Dictionary<string,object> dict = gameRewardsDict as Dictionary<string, object>;
				
				foreach (KeyValuePair<string,object> pair in dict)
				{
					// An unknown reward name counts as a conflict here, whereas IngestGameRewards
					// silently skips it.
					if( !Enum.IsDefined(typeof(RewardType), pair.Key) )
					{
						Debug.Log("SYNC CONFLICT: " + pair.Key + "is not a valid RewardType!");
						return false;
					}
					
					RewardType reward = (RewardType)Enum.Parse(typeof(RewardType), pair.Key);
					int fetchedState = Convert.ToInt32(pair.Value);
					int localState = _gameRewards[(int)reward].Value;
					if(fetchedState != localState)
					{
						Debug.Log("SYNC CONFLICT: Reward value for " + reward + " not equal!");
						Debug.Log("Local: " + localState);
						Debug.Log("Cloud: " + fetchedState);
						return false;
					}
				}
			}
			
			// daily rewards
			object dailyRewardsDict;
			// Only DailiesEarned and the claim date are compared; the MembershipRewards section is
			// not checked.
			if(fetchedRewards.TryGetValue("DailyRewards", out dailyRewardsDict))
			{
				Dictionary<string,object> dict = dailyRewardsDict as Dictionary<string, object>;

				object dailies;
				if(dict.TryGetValue("DailiesEarned", out dailies))
				{
					int dailiesCloud = Convert.ToInt32(dailies);
					if(DailiesEarned != dailiesCloud)
					{
						Debug.Log("SYNC CONFLICT: Dailies earned not equal!");
						Debug.Log("Local: " + DailiesEarned);
						Debug.Log("Cloud: " + dailiesCloud);
						return false;
					}
				}
				
				object dailyClaim;
				if(dict.TryGetValue("DailyRewardClaimDate", out dailyClaim))
				{
					DateTime dailyRewardClaimDateCloud = Convert.ToDateTime(dailyClaim);
					// Both dates are cut down to year, month and day, so a claim at 10:00 locally
					// and one at 23:00 in the cloud on the same day compare equal.
					DateTime daily = new DateTime(dailyRewardClaimDateCloud.Year, dailyRewardClaimDateCloud.Month, dailyRewardClaimDateCloud.Day);
					DateTime dailyRewardClaimDateLocal = new DateTime(DailyRewardClaimDate.Year, DailyRewardClaimDate.Month, DailyRewardClaimDate.Day);
					
					if(!daily.Equals(dailyRewardClaimDateLocal))
					{
						Debug.Log("SYNC CONFLICT: Daily reward claim date not equal!");
						Debug.Log("Local: " + dailyRewardClaimDateLocal);
						Debug.Log("Cloud: " + daily);
						return false;
					}
				}
			}
		}
		
		// STATS
		UserDataRecord stats;
		if(userData.TryGetValue("Stats",out stats))
		{
			Dictionary<string,object> fetchedStats = Json.Deserialize(stats.Value) as Dictionary<string, object>;
			// Uses the same rule as power-ups: every cloud stat must exist locally with the same
			// value, and local-only stats are not checked.
			foreach (KeyValuePair<string,object> pair in fetchedStats)
			{
				if(!_statValues.ContainsKey(pair.Key))
				{
					Debug.Log("SYNC CONFLICT: " + pair.Key + "does not exist in local record!");
					return false;
				}
				
				EncryptedInt localStatValue = (EncryptedInt)_statValues[pair.Key];
				EncryptedInt fetchedStatValue = new EncryptedInt(Convert.ToInt32(pair.Value));
				if(localStatValue.Value != fetchedStatValue.Value)
				{
					Debug.Log("SYNC CONFLICT: Stat value for " + pair.Key + " not equal!");
					Debug.Log("Local: " + localStatValue.Value);
					Debug.Log("Cloud: " + fetchedStatValue.Value);
					return false;
				}
			}
		}
		
		// GENERAL
		UserDataRecord general;
		if(userData.TryGetValue("General",out general))
		{
			Dictionary<string,object> fetchedGeneral = Json.Deserialize(general.Value) as Dictionary<string, object>;
			
			object fetchedInAppStatus;
			// HasPurchasedInApp is the only general value compared.
			if(fetchedGeneral.TryGetValue("HasPurchasedInApp", out fetchedInAppStatus))
			{
				bool hasPurchasedInApp = Convert.ToBoolean(fetchedInAppStatus);
				if(HasPurchasedInApp != hasPurchasedInApp)
				{
					Debug.Log("SYNC CONFLICT: HasPurchasedInApp value not equal!");
					Debug.Log("Local: " + HasPurchasedInApp);
					Debug.Log("Cloud: " + hasPurchasedInApp);
					return false;
				}
			}
		}


		//PiggyBankCoins doesn't need checking...

		
		return true;
	}
}
