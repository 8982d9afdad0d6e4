using UnityEngine;

// Gives the rewards of the social promos (the watch-ad promo's coins)
public class SocialRewardManager : MonoBehaviour
{
    public void OnWatchedAd()
    {
        // The watch-ad promo grants the video reward; it has no amount of its own.
        Grid.rewardsManager.GetVideoReward();
    }
}
