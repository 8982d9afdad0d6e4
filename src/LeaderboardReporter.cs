/*
 * Reports a stored best score to a leaderboard through Unity's Social API, and only while the
 * local user is authenticated. RecordScore picks the stat by comparing the leaderboard id with its
 * two constants; any other id reports a score of zero.
 */
using UnityEngine;
using Lanretor.Util;

public class LeaderboardReporter : MonoBehaviour
{
    public const string AW_Leaderboard = "YOUR_AW_LEADERBOARD_ID";
    public const string HH_Leaderboard = "YOUR_HH_LEADERBOARD_ID";

    public void RecordScore(string leaderboardId)
    {
        if (Social.localUser.authenticated)
        {
            int currentScore = 0;

            if (leaderboardId == AW_Leaderboard)
            {
                currentScore = AccountManager.Instance.SaveData.GetStat("AW_Max_Score");
            }
            else if (leaderboardId == HH_Leaderboard)
            {
                currentScore = AccountManager.Instance.SaveData.GetStat("HH_Max_Score");
            }

            Social.ReportScore(currentScore, leaderboardId, ScoreReported);
        }
    }

    public void ScoreReported(bool success)
    {
    }
}
