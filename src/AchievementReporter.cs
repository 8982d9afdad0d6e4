/*
 * Reports platform achievements when a stat in the player's save data reaches an achievement's
 * target.
 */
using System;
using System.Collections.Generic;
using Lanretor.Util;
using UnityEngine;

[Serializable]
public class Achievement
{
    public string achievementId;
    public string stat;
    public int target;
}

// Reports the achievements whose stat has reached its target
public class AchievementReporter : MonoBehaviour
{
    public List<Achievement> achievements;

    public void CheckStat(string stat)
    {
        // The stat is read once and compared against every entry.
        int value = SingletonBehaviour<AccountManager>.Instance.SaveData.GetStat(stat);

        // Each call reports every matching achievement again at 100 percent. For example, target
        // 10 with value 12 reports on every call.
        foreach (Achievement achievement in achievements.FindAll(x => x.stat == stat && value >= x.target))
        {
            Social.ReportProgress(achievement.achievementId, 100.0, null);
        }
    }
}
