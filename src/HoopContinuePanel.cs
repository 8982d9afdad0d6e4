/*
 * Registers itself with the continue handler whenever enabled, fills the high score and round
 * texts, and sends analytics events tagged with a game-over context when the watch-ad button is
 * shown and when OnWatchAd is called.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using Lanretor.Util;
using System.Collections.Generic;

public class HoopContinuePanel : MonoBehaviour, IContinuePanel
{
    public ContinueHandler continueHandler;
    public Text highScoreText;
    public Text levelText;
    public HoopGameManager gameManager;

    private void OnEnable()
    {
        // This is set again on every enable, so the handler's delegate points at the panel enabled
        // most recently.
        continueHandler.ContPanelDelegate = this;

        var properties = new Dictionary<string, object>();
        properties.Add("context", "hoop_hero_game_over");
        Analytics.CustomEvent("event_show_watch_ad_button", properties);
    }

    public void UpdateInfo()
    {
        int highScore = SingletonBehaviour<AccountManager>.Instance.SaveData.GetStat("HH_Max_Score");
        highScoreText.text = highScore.ToString();
        string level = Grid.languageController.GetText("round");

        // If the localized round text is missing, the level label keeps its previous text.
        if (level != null)
        {
            levelText.text = level + " " + gameManager.level;
        }
    }

    public void OnWatchAd()
    {
        var properties = new Dictionary<string, object>();
        properties.Add("context", "hoop_hero_game_over");       
        Analytics.CustomEvent("event_player_watch_ad", properties);
    }
}
