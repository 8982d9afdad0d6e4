/*
 * Turns values from a parsed JSON dictionary into typed player filters. PlayFabPlayerFilter reads
 * the "type", "rule" and "value" keys, converting type with ToPlayFabPlayerFilterType and rule
 * with ToFilterRule, and keeps value as text. ToRunTimePlatform maps a free-form platform name to
 * a Unity RuntimePlatform by substring tests.
 */
using UnityEngine;
using System.Collections.Generic;
using Lanretor.Config;

namespace Lanretor.PlayFab
{
    public static class PlayFabPlayerFilterExtensions
    {
        /// <summary>
        /// Exact, case-sensitive match; any other string, e.g. "Player_ID", gives Unknown.
        /// </summary>
        public static PlayFabPlayerFilterType ToPlayFabPlayerFilterType(this string str)
        {
            switch (str)
            {
                case "player_id":
                    return PlayFabPlayerFilterType.PlayerID;
                case "first_login":
                    return PlayFabPlayerFilterType.FirstLogin;
                case "last_login":
                    return PlayFabPlayerFilterType.LastLogin;
                case "days_login":
                    return PlayFabPlayerFilterType.DaysSinceFirstLogin;
                case "platform":
                    return PlayFabPlayerFilterType.Platform;
                case "device_type":
                    return PlayFabPlayerFilterType.DeviceType;
                case "purchase_count":
                    return PlayFabPlayerFilterType.PurchaseCount;
                default:
                    return PlayFabPlayerFilterType.Unknown;
            }
        }

        /// <summary>
        /// The substring checks run in order and are case-sensitive, so "ios" wins over "android"
        /// when both appear, and "Android" with a capital A matches none of them and gets
        /// WindowsEditor, the result for any unmatched input.
        /// </summary>
        public static RuntimePlatform ToRunTimePlatform(this string str)
        {
            if (str.Contains("ios") || str.Contains("apple") || str.Contains("iphone"))
            {
                return RuntimePlatform.IPhonePlayer;
            }
            else if (str.Contains("android") || str.Contains("google") || str.Contains("amazon"))
            {
                return RuntimePlatform.Android;
            }
            else if (str.Contains("web")) 
            {
                return RuntimePlatform.WebGLPlayer;
            }

            return RuntimePlatform.WindowsEditor;
        }
    }

    [System.Serializable]
    public class PlayFabPlayerFilter
    {
        public PlayFabPlayerFilterType type;
        public FilterRule rule;
        public string value;

        /// <summary>
        /// A missing key leaves its field at the default: the enum's zero value for type and rule,
        /// null for value. Values are read through ToString, so a JSON number 3 becomes "3" before
        /// conversion.
        /// </summary>
        public PlayFabPlayerFilter(Dictionary<string, object> data)
        {
            object element;

            // Parse Filter Type
            if (data.TryGetValue("type", out element))
            {
                string typeStr = element.ToString();
                type = typeStr.ToPlayFabPlayerFilterType();
            }

            // Parse Rule
            if (data.TryGetValue("rule", out element))
            {
                string ruleStr = element.ToString();
                rule = ruleStr.ToFilterRule();
            }

            // Parse Value
            if (data.TryGetValue("value", out element))
            {
                string valueStr = element.ToString();
                value = valueStr;
            }
        }
    }

}
