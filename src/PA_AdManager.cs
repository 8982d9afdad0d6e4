/*
 * Shows a Unity Ads rewarded placement and runs the caller's callback only when the result is
 * Finished; a skipped or failed ad runs nothing.
 */
using System;
using Lanretor.Util;
using UnityEngine.Advertisements;

// Plays the rewarded video ads
public class PA_AdManager : SingletonBehaviour<PA_AdManager>
{
    public string placementId = "rewardedVideo";

    public void ShowAd(Action onFinished)
    {
        ShowOptions options = new ShowOptions();
        options.resultCallback = (ShowResult result) => {
            if (result == ShowResult.Finished && onFinished != null)
            {
                onFinished();
            }
        };
        Advertisement.Show(placementId, options);
    }
}
