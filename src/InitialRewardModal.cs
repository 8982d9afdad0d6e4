/*
 * Shows the first-launch coin reward. On start it points the particle rewarder at a spawn
 * transform and a coin reward pair, and it fills the description from a template whenever the
 * localizer reports new text. Confirming claims the initial reward once, and only when the active
 * scene is the main menu, then awards it and plays the particle effect. While the modal is shown,
 * the rewarder's completion callback is hooked and closes the modal. If the reward was claimed
 * earlier, confirming closes the modal at once.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class InitialRewardModal : BaseModal 
{
    public ParticleRewarder particleRewarder;
    public Transform particleRewarderOrigin;

    public Text welcomeText;
    public Text descriptionText;
    public Text descriptionHolder;
    public Text confirmText;

    public Localizer localizer;

	// Use this for initialization
	void Start () 
    {
        particleRewarder.spawnPoint = particleRewarderOrigin;

        var coinReward = Grid.rewardsManager.GetGameRewardDataForKey("coins");

        GameRewardDataPair dataPair = new GameRewardDataPair(coinReward, Grid.rewardsManager.initialCoinReward);

        particleRewarder.SetReward(dataPair);
        localizer.OnLocalizeText += OnLocalizeText;
	}

    private void OnLocalizeText()
    {
        if(descriptionText != null)
        {
            var value = descriptionHolder.text;

            // Replaces every "%d" in the template with the coin amount, so "Get %d coins" with 100
            // becomes "Get 100 coins". The template is read from descriptionHolder and never
            // overwritten, so the text can be rebuilt after each relocalization.
            value = value.Replace("%d", Grid.rewardsManager.initialCoinReward.ToString());

            descriptionText.text = value;
        }
    }

    public override void Confirm()
    {
        base.Confirm ();

        if(!Grid.rewardsManager.HasClaimedReward(RewardType.Initial_Reward))
        {
            var sceneName = SceneManager.GetActiveScene().name;

            // Outside this scene an unclaimed reward is neither claimed nor shown.
            if(sceneName == "_MainMenu")
            {
                Grid.rewardsManager.ClaimReward(RewardType.Initial_Reward);
                ShowReward();
            }
        }
        else
        {
            OnRewardFinished();
        }
    }

    private void ShowReward()
    {
        var rewardData = Grid.rewardsManager.GetRewardData(RewardType.Initial_Reward);

        Grid.rewardsManager.AwardRewards(rewardData);

        particleRewarder.TriggerReward();
    }

    private void OnRewardFinished()
    {
        Close();
    }

    protected override void OnShowAnimation()
    {
        base.OnShowAnimation();
        // Added on show and removed on hide, so the rewarder's completion only closes this modal
        // while it is visible.
        particleRewarder.didCompleteAnim.AddListener(OnRewardFinished);
        // Seeds the rewarder with the balance at show time, before Confirm awards anything, so the
        // animation counts up from the pre-reward amount.
        particleRewarder.SetStartingCoins(Grid.coinManager.Coins);
    }

    protected override void OnHideAnimation()
    {
        base.OnHideAnimation();
        particleRewarder.didCompleteAnim.RemoveListener(OnRewardFinished);
    }
}
