using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// A reward the game gives: coins, a power-up, a chest, a membership or a bundle
[CreateAssetMenu]
public class GameRewardData : ScriptableObject
{
	public string key;
	public string rewardName;
}

// Coins in a range, drawn when awarded
[CreateAssetMenu]
public class RandomGameRewardData : GameRewardData
{
	public Vector2 range;
}

[CreateAssetMenu]
public class PowerupRewardData : GameRewardData
{
	public PowerupType powerupType;
}

[CreateAssetMenu]
public class ChestRewardData : GameRewardData
{
	public ChestType chestType;
	public int noOfCoins;
	public int noOfPowerups;
}

[CreateAssetMenu]
public class MembershipRewardData : GameRewardData
{
	public MembershipType membershipType;
	public int noOfCoins;
	public ChestType chestType;
}

[CreateAssetMenu]
public class BundleRewardData : GameRewardData
{
	public BundleShopItem bundle;
}

// Every reward the game knows
[CreateAssetMenu]
public class GameRewardList : ScriptableObject
{
	public List<GameRewardData> rewardList;
	public List<PowerupRewardData> powerupRewardList;
	public List<ChestRewardData> chestRewardList;
	public List<MembershipRewardData> membershipRewardList;
	public List<BundleRewardData> bundleRewardList;

	public List<GameRewardData> GetMasterRewardList()
	{
		List<GameRewardData> master = new List<GameRewardData>(rewardList);
		master.AddRange(powerupRewardList.Cast<GameRewardData>());
		master.AddRange(chestRewardList.Cast<GameRewardData>());
		master.AddRange(membershipRewardList.Cast<GameRewardData>());
		master.AddRange(bundleRewardList.Cast<GameRewardData>());
		return master;
	}

	public GameRewardData GetRewardForKey(string key)
	{
		return GetMasterRewardList().Find(x => x.key == key);
	}
}

// A reward and how much of it
public class GameRewardDataPair
{
	public GameRewardData gameReward;
	public int amount;

	public GameRewardDataPair(GameRewardData gameReward, int amount)
	{
		this.gameReward = gameReward;
		this.amount = amount;
	}
}

// The rewards given at once, by reward key, and the coins the player had before
public class RewardData
{
	public Dictionary<string, GameRewardDataPair> rewardTable = new Dictionary<string, GameRewardDataPair>();
	public int startingCoins;

	public void AddGameReward(GameRewardData gameReward, int amount)
	{
		GameRewardDataPair pair;
		if (rewardTable.TryGetValue(gameReward.key, out pair))
		{
			pair.amount += amount;
		}
		else
		{
			rewardTable.Add(gameReward.key, new GameRewardDataPair(gameReward, amount));
		}
	}
}
