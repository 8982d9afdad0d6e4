/*
 * Opens the initial-reward modal whenever Grid.rewardsManager reports that reward as unclaimed, so
 * repeated calls show it again until it is claimed.
 */
using UnityEngine;

public class InitialRewardManager : MonoBehaviour
{
    public void CheckReward()
    {
        bool hasClaimedInitialReward = Grid.rewardsManager.HasClaimedReward(RewardType.Initial_Reward);

        if (hasClaimedInitialReward == false)
        {
            EarnInitialReward();
        }
    }

    void EarnInitialReward()
    {
        Grid.modalManager.ShowModal(ModalGroupType.InitialReward);
    }
}
