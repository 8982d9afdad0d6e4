/*
 * Builds RewardData collections from the configured gameRewardList (coins, chests, powerups,
 * bundles, memberships), tracks social and ad promo claims in the account save data, and pays
 * rewards out to the coin and powerup managers. Callers usually get a RewardData from
 * GetRewardDataForKey, GetRewardDataForShopItem, GetRewardDataForMembership or GetRewardData, may
 * scale it with MultiplyRewards, then pass it to AwardRewards. Social promos go Unclaimed to
 * BeginClaim in ProcessPromoItem and become Claimed in ClaimReward. Watch-ad promos park the item
 * in toClaimPromoItem until GetVideoReward pays it. While enabled, sync events from EventManager
 * are forwarded to OnSyncRewards subscribers.
 */
using Lanretor.Util;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RewardsManager : MonoBehaviour
{
    public GameRewardList gameRewardList;
  
    /// <summary>
    /// Adding first removes the same delegate, so subscribing one handler twice still calls it only
    /// once per sync; removing a handler that was never added does nothing.
    /// </summary>
    public event Action OnSyncRewards
    {
        add
        {
            _onSyncRewards -= value;
            _onSyncRewards += value;
        }
        remove
        {
            _onSyncRewards -= value;
        }
    }
    /// <summary>
    /// Stays null until someone subscribes, which is why OnSyncUserData checks it before invoking.
    /// </summary>
    private Action _onSyncRewards;

    public SocialRewardManager promoHandler;
    private PromoShopItem toClaimPromoItem;

    protected virtual void OnEnable()
    {
        // The listener lives only while the component is enabled; OnDisable removes it, so a
        // disabled manager forwards no sync events.
        SingletonBehaviour<EventManager>.Instance.AddListener<OnSyncManagerSyncEvent>(OnSyncUserData);
    }

    protected virtual void OnDisable()
    {
        SingletonBehaviour<EventManager>.Instance.RemoveListener<OnSyncManagerSyncEvent>(OnSyncUserData);
    }

    private void OnSyncUserData(OnSyncManagerSyncEvent aEvent)
    {
        if (_onSyncRewards != null)
            _onSyncRewards();
    }

    /// <summary>
    /// Coin amounts that GetRewardData pays for each RewardType; being public fields, they can be
    /// changed in the inspector.
    /// </summary>
    public int initialCoinReward = 150;
    public int fbLoginReward = 100;
    public int likeReward = 100;
    public int followReward = 100;
    public int watchAdReward = 20;
    public int duplicatePrizeReward = 5;

    public void Initialize()
    {
    }

    /// <summary>
    /// Unity message sent after a scene loads; the unclaimed-reward check runs only when the game
    /// manager reports the root scene.
    /// </summary>
    private void OnLevelWasLoaded(int level)
    {
        CheckRewards();
    }

    private void CheckRewards()
    {
        if (!Grid.gameManager.IsRootScene)
            return;

        CheckUnclaimedRewards();
    }
    
    public void CheckUnclaimedRewards()
    {
        Grid.initialRewardManager.CheckReward();
        Grid.dailyRewardManager.CheckReward(false);
    }

    
    public GameRewardData GetCoinReward()
    {
        // Returns null when no entry has the key "coins".
        return gameRewardList.rewardList.Find(x => x.key == "coins");
    }
    


    public PowerupRewardData GetRewardForPowerup(PowerupType type)
    {
        return gameRewardList.powerupRewardList.Find(x => x.powerupType == type);
    }




   

    #region CHEST REWARDS
    public ChestRewardData GetChestReward(ChestType type)
    {
        return gameRewardList.chestRewardList.Find(x => x.chestType == type);
    }

    /// <summary>
    /// The cast throws InvalidCastException if the key maps to a reward that is not a
    /// ChestRewardData. The chest itself goes in with amount 1, then its coins, then one random
    /// powerup per noOfPowerups, each added with amount 1. Example: noOfCoins 50 and noOfPowerups 3
    /// give the chest, 50 coins and three separate powerup additions.
    /// </summary>
    public void GetRewardDataForChest(string key, ref RewardData rewardData)
    {
        ChestRewardData chestReward = (ChestRewardData)gameRewardList.GetRewardForKey(key);
        rewardData.AddGameReward(chestReward, 1);

        if (chestReward.noOfCoins > 0)
        {
            GameRewardData coinReward = gameRewardList.GetRewardForKey("coins");
            rewardData.AddGameReward(coinReward, chestReward.noOfCoins);
        }

        for (int i = 0; i < chestReward.noOfPowerups; i++)
        {
            PowerupType randomPowerupType = Grid.powerupManager.RandomPowerup();
            PowerupRewardData powerupReward = GetRewardForPowerup(randomPowerupType);
            rewardData.AddGameReward(powerupReward, 1);
        }
    }
    #endregion

    #region REWARD DATA
    /// <summary>
    /// Only coin rewards come out of this; a RewardType not matched below returns an empty
    /// RewardData. Example: FB_Zalrora adds likeReward coins, 100 by default.
    /// </summary>
    public RewardData GetRewardData(RewardType rewardType)
    {
        RewardData rewardData = new RewardData();

        List<GameRewardData> masterGameRewardList = gameRewardList.GetMasterRewardList();

        GameRewardData coinReward = GetCoinReward();

        if (rewardType == RewardType.Initial_Reward)
            rewardData.AddGameReward(coinReward, initialCoinReward);
        else if (rewardType == RewardType.FB_Login)
            rewardData.AddGameReward(coinReward, fbLoginReward);
        else if (rewardType == RewardType.FB_Lanretor ||
            rewardType == RewardType.FB_Zalrora)
            rewardData.AddGameReward(coinReward, likeReward);
        else if (rewardType == RewardType.Twitter_Lanretor ||
            rewardType == RewardType.Twitter_Zalrora)
            rewardData.AddGameReward(coinReward, followReward);
        else if (rewardType == RewardType.WatchAd)
            rewardData.AddGameReward(coinReward, watchAdReward);

        return rewardData;
    }

    public void ClaimPromoItemReward(PromoShopItem promoItem)
    {
        // Only Coin promos pay anything; any other freeItemType is only logged, and no reward is
        // given.
        print("PromoManager claiming promo item reward: " + promoItem.amount + " " + promoItem.freeItemType + ".");

        switch (promoItem.freeItemType)
        {
            case FreeItemType.Coin:
                Grid.coinManager.AddCoin(promoItem.amount);
                break;
            default:
                print("Invalid promo type: " + promoItem.itemType + "-" + promoItem.promoType);
                break;
        }
    }
    
    #endregion

    #region PROMOS

    /// <summary>
    /// Only the four social promo types map to a saved reward state; every other type, WatchAd
    /// included, reports false.
    /// </summary>
    public bool HasClaimedPromoType(PromoType promoType)
    {
        switch (promoType)
        {
            case PromoType.FacebookLikeLanretor:
                return HasClaimedReward(RewardType.FB_Lanretor);
            case PromoType.FacebookLikeZalrora:
                return HasClaimedReward(RewardType.FB_Zalrora);
            case PromoType.TwitterFollowLanretor:
                return HasClaimedReward(RewardType.Twitter_Lanretor);
            case PromoType.TwitterFollowZalrora:
                return HasClaimedReward(RewardType.Twitter_Zalrora);
            default:
                return false;
        }
    }

    /// <summary>
    /// Social promos record BeginClaim before the link opens, so the claim state exists before the
    /// player leaves the app. WatchAd saves the item before showing the ad, so GetVideoReward can
    /// pay it once the ad callback reaches promoHandler.
    /// </summary>
    public void ProcessPromoItem(PromoShopItem promoItem)
    {
        print("PromoManager processing promo item: " + promoItem.key);

        switch (promoItem.promoType)
        {
            case PromoType.FacebookLikeLanretor:
                BeginClaimReward(RewardType.FB_Lanretor);
                Application.OpenURL(promoItem.url);
                break;
            case PromoType.FacebookLikeZalrora:
                BeginClaimReward(RewardType.FB_Zalrora);
                Application.OpenURL(promoItem.url);
                break;
            case PromoType.TwitterFollowLanretor:
                BeginClaimReward(RewardType.Twitter_Lanretor);
                Application.OpenURL(promoItem.url);
                break;
            case PromoType.TwitterFollowZalrora:
                BeginClaimReward(RewardType.Twitter_Zalrora);
                Application.OpenURL(promoItem.url);
                break;
            case PromoType.WatchAd:
                toClaimPromoItem = promoItem;
                SingletonBehaviour<PA_AdManager>.Instance.ShowAd(() =>
                {
                    promoHandler.OnWatchedAd();
                });
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Pays the item that ProcessPromoItem last stored for a WatchAd promo, so that call must
    /// happen first.
    /// </summary>
    public void GetVideoReward()
    {
        ClaimPromoItemReward(toClaimPromoItem);
    }
    
    /// <summary>
    /// Moves a reward only from Unclaimed to BeginClaim; BeginClaim and Claimed states are left as
    /// they are.
    /// </summary>
    public void BeginClaimReward(RewardType rewardType)
    {
        RewardState rewardState = SingletonBehaviour<AccountManager>.Instance.SaveData.GetGameReward(rewardType);
        if (rewardState == RewardState.Unclaimed)
        {
            SingletonBehaviour<AccountManager>.Instance.SaveData.SetGameReward(rewardType, RewardState.BeginClaim);
        }
    }

    /// <summary>
    /// Marks Claimed from any state except Claimed, including Unclaimed. WatchAd is never saved as
    /// Claimed, so it can be earned again and again.
    /// </summary>
    public void ClaimReward(RewardType rewardType)
    {
        if (HasClaimedReward(rewardType))
            return;

        if (rewardType != RewardType.WatchAd)
        {
            SingletonBehaviour<AccountManager>.Instance.SaveData.SetGameReward(rewardType, RewardState.Claimed);
        }
    }

    public bool HasClaimedReward(RewardType rewardType)
    {
        RewardState rewardState = SingletonBehaviour<AccountManager>.Instance.SaveData.GetGameReward(rewardType);
        return rewardState == RewardState.Claimed;
    }
    #endregion


    #region MEMBERSHIP REWARD
    

    /// <summary>
    /// Looks up the membership entry by type in the master list; if there is none, the result is
    /// empty. Example: a membership with 100 coins whose chest has 50 coins and 2 powerups gives
    /// coins 100, the chest, coins 50 and two random powerups. This uses master-list lookups, not
    /// GetRewardForKey or GetRewardForPowerup.
    /// </summary>
    public RewardData GetRewardDataForMembership(MembershipType membershipType)
    {
        RewardData rewardData = new RewardData();

        List<GameRewardData> masterGameRewardList = gameRewardList.GetMasterRewardList();

        MembershipRewardData membershipReward = (MembershipRewardData)masterGameRewardList.Find(
            x => x is MembershipRewardData && ((MembershipRewardData)x).membershipType == membershipType);

        if (membershipReward != null)
        {
            if (membershipReward.noOfCoins > 0)
            {
                GameRewardData coinReward = masterGameRewardList.Find(x => x.key == "coins");
                rewardData.AddGameReward(coinReward, membershipReward.noOfCoins);
            }

            ChestRewardData chestReward = (ChestRewardData)masterGameRewardList.Find(
                x => x is ChestRewardData && ((ChestRewardData)x).chestType == membershipReward.chestType);
            
            if (chestReward != null)
            {
                rewardData.AddGameReward(chestReward, 1);

                if (chestReward.noOfCoins > 0)
                {
                    GameRewardData coinReward = masterGameRewardList.Find(x => x.key == "coins");
                    rewardData.AddGameReward(coinReward, chestReward.noOfCoins);
                }

                for (int i = 0; i < chestReward.noOfPowerups; i++)
                {
                    PowerupType randomPowerupType = Grid.powerupManager.RandomPowerup();

                    PowerupRewardData powerupReward = (PowerupRewardData)masterGameRewardList.Find(
                        x => x is PowerupRewardData && ((PowerupRewardData)x).powerupType == randomPowerupType);
                    rewardData.AddGameReward(powerupReward, 1);
                }
            }
        }

        return rewardData;
    }

    #endregion





    #region BUNDLE REWARDS
    public BundleRewardData GetBundleReward(BundleType type)
    {
        return gameRewardList.bundleRewardList.Find(x => x.bundle.bundleType == type);
    }

    /// <summary>
    /// The left item's coins are always added, even when the count is zero. The cast throws if the
    /// key does not map to a BundleRewardData.
    /// </summary>
    public void GetRewardDataForBundle(string key, ref RewardData rewardData)
    {
        BundleRewardData bundleReward = (BundleRewardData)gameRewardList.GetRewardForKey(key);


        GameRewardData coinReward = gameRewardList.GetRewardForKey("coins");
        rewardData.AddGameReward(coinReward, bundleReward.bundle.leftItem.noOfCoins);
        
        switch (bundleReward.bundle.bundleType)
        {
            case BundleType.Starter:
            case BundleType.Giveaway:
                //Special logic for Starter +Freebie
                
                int powerupQty = bundleReward.bundle.rightItems[0].quantity;
                // Splits the first right item's quantity into random powerup batches. The int
                // Random.Range excludes its upper bound, so with r remaining (r ≥ 2) each batch is
                // 1 to min(10, r) − 1, which always leaves at least 1. When r is 1, Range(1, 1)
                // returns 1. The batches therefore add up exactly to the quantity. Example: 3
                // gives 2 then 1, or 1, 1 and 1. The do-while always runs at least once.
                do
                {
                    int maxQuantity = Mathf.Min(10, powerupQty);
                    int powerupQuantity = UnityEngine.Random.Range(1, maxQuantity);

                    PowerupType randomPowerupType = Grid.powerupManager.RandomPowerup();
                    PowerupRewardData powerupReward = GetRewardForPowerup(randomPowerupType);
                    rewardData.AddGameReward(powerupReward, powerupQuantity);

                    powerupQty -= powerupQuantity;

                } while (powerupQty > 0);


                break;
            default:
                //award powerups
                for (int i = 0; i < bundleReward.bundle.rightItems.Count; i++)
                {
                    // Throws InvalidCastException if a right item is not a PowerupShopItem; each
                    // powerup is added with its listed quantity.
                    PowerupShopItem powerupShopItem = (PowerupShopItem)bundleReward.bundle.rightItems[i].item;
                    //award shop item
                    PowerupRewardData powerupReward = GetRewardForPowerup(powerupShopItem.powerupType);
                    rewardData.AddGameReward(powerupReward, bundleReward.bundle.rightItems[i].quantity);
                }

                break;
        }
    }
    #endregion


    /// <summary>
    /// Routes by key prefix. Every key starting with "coins" except "coins_random" becomes "coins"
    /// and pays rewardQty, so "coins_500" with rewardQty 500 pays 500. Keys matching no prefix
    /// return an empty RewardData.
    /// </summary>
    public RewardData GetRewardDataForKey(string key, int rewardQty = 1)
    {
        RewardData rewardData = new RewardData();

        if (key.StartsWith("coins"))
        {
            if(!key.Equals("coins_random"))
                key = "coins";

            GameRewardData coinReward = gameRewardList.GetRewardForKey(key);
            

            int coinAmt = rewardQty;
            if (coinReward is RandomGameRewardData)
            {
                RandomGameRewardData randomCoinReward = (RandomGameRewardData)coinReward;
                // The float Range includes both ends, so y + 1 followed by truncation gives each
                // whole value from x to y. Example: range (10, 20) draws in [10, 21] and mostly
                // yields 10 to 20, and 21 only when the draw is exactly 21.
                coinAmt = (int)UnityEngine.Random.Range(randomCoinReward.range.x, randomCoinReward.range.y + 1);
            }


            rewardData.AddGameReward(coinReward, coinAmt);
        }
        else if (key.StartsWith("chest"))
        {
            GetRewardDataForChest(key, ref rewardData);
        }
        else if (key.StartsWith("bundle"))
        {
            GetRewardDataForBundle(key, ref rewardData);
        }

        return rewardData;
    }
    
    /// <summary>
    /// Powerups use the purchased qty. Coins pass the item's noOfCoins through its key. Chests and
    /// bundles pass only the key, so purchasedItem.qty is not applied to them.
    /// </summary>
    public RewardData GetRewardDataForShopItem(ShopItem.PurchasedShopItem purchasedItem)
    {
        RewardData rewardData = new RewardData();

        ShopItem shopItem = purchasedItem.shopItem;
        switch (shopItem.itemType)
        {
            case ItemType.Powerup:
                PowerupShopItem powerupShopItem = (PowerupShopItem)shopItem;
                PowerupRewardData powerupReward = GetRewardForPowerup(powerupShopItem.powerupType);
                rewardData.AddGameReward(powerupReward, purchasedItem.qty);
                break;
            case ItemType.Coin:
                CoinShopItem coinShopItem = (CoinShopItem)shopItem;
                rewardData = GetRewardDataForKey(shopItem.key, coinShopItem.noOfCoins);
                break;
            case ItemType.Chest:
                rewardData = GetRewardDataForKey(shopItem.key);
                break;
            case ItemType.Bundle:
                rewardData = GetRewardDataForKey(shopItem.key);
                break;
            default:
                break;
        }

        return rewardData;
    }

    /// <summary>
    /// Changes each pair's amount in place; example: 50 coins with multiplier 2 become 100.
    /// </summary>
    public void MultiplyRewards(ref RewardData rewardData, int multiplier)
    {
        foreach (GameRewardDataPair data in rewardData.rewardTable.Values)
        {
            data.amount *= multiplier;
        }
    }

    /// <summary>
    /// Only powerup entries and entries whose key contains "coins" are paid out. A chest entry is
    /// only logged, so its contents reach the player through the coin and powerup entries added
    /// beside it.
    /// </summary>
    public void AwardRewards(RewardData rewardData)
    {
        foreach (GameRewardDataPair dataPair in rewardData.rewardTable.Values)
        {
            GameRewardData gameReward = dataPair.gameReward;
            print("Awarded " + dataPair.amount + " " + dataPair.gameReward.rewardName);
            if (gameReward is PowerupRewardData)
            {
                PowerupRewardData powerupReward = (PowerupRewardData)gameReward;
                Grid.powerupManager.AddPowerup(powerupReward.powerupType, dataPair.amount);
            }
            else if(gameReward.key.Contains("coins"))
            {
                Grid.coinManager.AddCoin(dataPair.amount);
            }
        }
    }

    /// <summary>
    /// Passes the key straight to gameRewardList.GetRewardForKey, with no prefix handling.
    /// </summary>
    public GameRewardData GetGameRewardDataForKey(string key)
    {
        return gameRewardList.GetRewardForKey(key);
    }
}
