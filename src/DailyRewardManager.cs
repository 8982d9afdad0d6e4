using System;
using System.Collections.Generic;
using Lanretor.Util;
using UnityEngine;

// Gives coins once a day; the amount grows with each day in a row
public class DailyRewardManager : MonoBehaviour
{
    public List<int> dailyCoinRewards = new List<int> { 10, 20, 30, 40, 50, 60, 100 };

    public bool HasStartedDailyReward()
    {
        return SingletonBehaviour<AccountManager>.Instance.SaveData.DailiesEarned > 0;
    }

    // Gives today's reward if it has not been claimed; showIfClaimed shows the next one's wait instead
    public void CheckReward(bool showIfClaimed)
    {
        PlayerData saveData = SingletonBehaviour<AccountManager>.Instance.SaveData;
        DateTime today = DateTime.Now.Date;

        if (saveData.DailyRewardClaimDate.Date >= today)
        {
            if (showIfClaimed)
            {
                Debug.Log("Next daily reward in " + (today.AddDays(1) - DateTime.Now));
            }
            return;
        }

        saveData.DailiesEarned = saveData.DailyRewardClaimDate.Date == today.AddDays(-1) ? saveData.DailiesEarned + 1 : 1;
        saveData.DailyRewardClaimDate = DateTime.Now;

        RewardData rewardData = new RewardData();
        int coins = dailyCoinRewards[Mathf.Min(saveData.DailiesEarned, dailyCoinRewards.Count) - 1];
        rewardData.AddGameReward(Grid.rewardsManager.GetCoinReward(), coins);
        rewardData.startingCoins = Grid.coinManager.Coins;

        Grid.rewardHandler.SetRewards(rewardData);
        Grid.rewardHandler.ShowRewards();
    }
}
