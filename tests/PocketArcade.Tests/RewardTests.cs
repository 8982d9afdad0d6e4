/*
 * Checks the reward flow on a fresh holder from GameHolder.Build. The tests cover the reward
 * handler and modal stepping through a reward table, an ad that doubles the rewards, daily reward
 * streaks, promo items, and the particle rewarder counting coins up. Each test acts through the
 * modal or the managers and then reads coins and save data. Advertisement.Shown counts the ads
 * shown and Application.OpenedURLs collects the links opened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

namespace PocketArcade.Tests
{
    /// <summary>Issue 5, job 5: rewards, the reward modal, daily rewards, promos and ads.</summary>
    public class RewardTests : EngineTest
    {
        [Fact]
        public void RewardHandler_ShowsOneRewardAfterAnother_AwardsOnFirstConfirm_AndAWatchedAdDoublesThem()
        {
            var h = GameHolder.Build();
            var data = h.Get<RewardsManager>().GetRewardDataForKey("chest_small");
            // The chest_small table is expected to list itself and then coins, with power-up
            // entries that add up to 2.
            Assert.Equal(new[] { "chest_small", "coins" }, data.rewardTable.Keys.Take(2));
            Assert.Equal(2, data.rewardTable.Values.Where(p => p.gameReward is PowerupRewardData).Sum(p => p.amount));
            var handler = h.Get<RewardHandler>();
            RewardData finished = null;
            handler.OnFinishRewards += r => finished = r;
            handler.SetRewards(data);
            handler.ShowRewards();
            // The first reward opens the modal with the watch-ad group visible.
            Assert.True(GameHolder.Shown(h.rewardModal) && h.rewardModal.watchAdGroup.activeSelf);
            Assert.Equal("chest_small", h.rewardModal.rewardName.text);

            h.rewardModal.WatchAd(); // SetMultiplier(2) after the ad, then the same reward again
            // Exactly one ad has been shown, and the option to watch one is gone.
            Assert.Equal(1, Advertisement.Shown);
            Assert.False(h.rewardModal.watchAdGroup.activeSelf);
            // A confirm plus a step moves on to the coins entry, and the rewards are already
            // credited at this point.
            h.rewardModal.Confirm();
            Engine.Step();
            Assert.Equal("coins", h.rewardModal.rewardName.text);
            Assert.Equal("x100", h.rewardModal.rewardAmount.text);
            Assert.Equal(100, h.Get<CoinManager>().Coins);
            // The power-ups now total 4, twice the table's 2, because of the multiplier set by the
            // ad.
            Assert.Equal(4, Enum.GetValues(typeof(PowerupType)).Cast<PowerupType>().Sum(p => h.Save.GetPowerUp(p)));
            // Confirms until OnFinishRewards fires; the coins stay at 100, so the rewards are
            // credited once and not on every confirm.
            while (finished == null) { h.rewardModal.Confirm(); Engine.Step(); }
            Assert.Equal(100, h.Get<CoinManager>().Coins);
        }

        [Fact]
        public void DailyReward_IsGivenOnceADay_AndGrowsOnDaysInARow()
        {
            var h = GameHolder.Build();
            var daily = h.Get<DailyRewardManager>();
            // A streak of 2 with yesterday's claim should give 30 coins, raise the streak to 3 and
            // date the claim today.
            h.Save.DailiesEarned = 2;
            h.Save.DailyRewardClaimDate = DateTime.Now.AddDays(-1);
            daily.CheckReward(false);
            Assert.Equal("x30", h.rewardModal.rewardAmount.text);
            h.rewardModal.Confirm();
            Assert.Equal((30, 3, DateTime.Now.Date), (h.Get<CoinManager>().Coins, h.Save.DailiesEarned, h.Save.DailyRewardClaimDate.Date));
            // A second check on the same day adds nothing.
            daily.CheckReward(true);
            Assert.Equal(30, h.Get<CoinManager>().Coins);

            // A gap of three days resets the streak to 1 and the reward to x10.
            h.Save.DailyRewardClaimDate = DateTime.Now.AddDays(-3);
            daily.CheckReward(false);
            Assert.Equal((1, "x10"), (h.Save.DailiesEarned, h.rewardModal.rewardAmount.text));
            Assert.True(daily.HasStartedDailyReward());
        }

        [Fact]
        public void Promos_OpenTheirPage_AndBeginTheClaim_AndTheWatchAdPromoAwardsItsCoinsThroughTheVideoReward()
        {
            var h = GameHolder.Build();
            var rewards = h.Get<RewardsManager>();
            // Every promo gets amount 20, and a url and key built from its type name.
            PromoShopItem Promo(PromoType type) { var p = ScriptableObject.CreateInstance<PromoShopItem>(); p.promoType = type; p.amount = 20; p.url = "https://example.com/" + type; p.key = type.ToString(); return p; }

            // The Facebook promo opens its url and marks the reward BeginClaim; it counts as
            // claimed only after ClaimReward.
            rewards.ProcessPromoItem(Promo(PromoType.FacebookLikeZalrora));
            Assert.Equal("https://example.com/FacebookLikeZalrora", Application.OpenedURLs.Single());
            Assert.Equal(RewardState.BeginClaim, h.Save.GetGameReward(RewardType.FB_Zalrora));
            Assert.False(rewards.HasClaimedPromoType(PromoType.FacebookLikeZalrora));
            rewards.ClaimReward(RewardType.FB_Zalrora);
            Assert.True(rewards.HasClaimedPromoType(PromoType.FacebookLikeZalrora));

            rewards.ProcessPromoItem(Promo(PromoType.WatchAd));
            // The WatchAd promo shows one ad and credits its 20 coins.
            Assert.Equal((1, 20), (Advertisement.Shown, h.Get<CoinManager>().Coins));
            rewards.AwardRewards(rewards.GetRewardData(RewardType.Initial_Reward));
            // The initial reward adds 150 coins, taking 20 to 170.
            Assert.Equal(170, h.Get<CoinManager>().Coins);
        }

        [Fact]
        public void ParticleRewarder_CountsTheCoinsUp_ThenReportsTheEndOfItsAnimation()
        {
            var h = GameHolder.Build();
            var rewarder = Engine.Build(() => GameHolder.Child<ParticleRewarder>(h.go));
            rewarder.coinText = GameHolder.Child<UnityEngine.UI.Text>(rewarder.gameObject);
            bool done = false;
            rewarder.didCompleteAnim.AddListener(() => done = true);
            rewarder.spawnPoint = h.go.transform;
            // Counting starts at 1000 and adds 25; the text uses a group separator and is expected
            // to read "1,025" after 1.1 s, when didCompleteAnim fires.
            rewarder.SetStartingCoins(1000);
            rewarder.SetReward(new GameRewardDataPair(h.rewards.GetRewardForKey("coins"), 25));
            rewarder.TriggerReward();
            Assert.Equal("1,000", rewarder.coinText.text);
            Engine.Run(1.1f);
            Assert.True(done);
            Assert.Equal("1,025", rewarder.coinText.text);
        }
    }
}
