// Stand-in for Unity Ads (UnityEngine.Advertisements): every ad is ready and plays to its end at once.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        /// <summary>Stand-in only: how many ads were shown.</summary>
        public static int Shown;
        static Advertisement() { Engine.Resetting += () => Shown = 0; }

        public static void Show(string placementId = null, ShowOptions showOptions = null)
        {
            Shown++;
            Debug.Log("Ad shown: " + (placementId ?? "default"));
            showOptions?.resultCallback?.Invoke(ShowResult.Finished);
        }
    }
}
