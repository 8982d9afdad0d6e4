using UnityEngine;
using UnityEngine.UI;

// Shows one reward of the RewardHandler; confirming it takes it, watching an ad multiplies it
public class RewardModal : BaseModal
{
    public ParticleRewarder particleRewarder;
    public Transform particleRewarderOrigin;

    public Text rewardName;
    public Text rewardAmount;
    public GameObject watchAdGroup;
    public int adMultiplier = 2;

    void Start()
    {
        Grid.rewardHandler.SetModal(this);
    }

    public void SetData(GameRewardDataPair rewardPair)
    {
        rewardName.text = rewardPair.gameReward.rewardName;
        rewardAmount.text = "x" + rewardPair.amount;
    }

    public void SetParticleStartingCoins(int coins)
    {
        if(particleRewarder != null)
        {
            particleRewarder.SetStartingCoins(coins);
        }
    }

    public void ToggleWatchAdGroup(bool isShown)
    {
        if(watchAdGroup != null)
        {
            watchAdGroup.SetActive(isShown);
        }
    }

    public override void Confirm()
    {
        base.Confirm();
        Close();
    }

    // Plays an ad; when it has been watched the rewards are multiplied and shown again
    public void WatchAd()
    {
        PA_AdManager.Instance.ShowAd(() => {
            Grid.rewardHandler.SetMultiplier(adMultiplier);
            Grid.rewardHandler.ShowRewards();
        });
    }
}
