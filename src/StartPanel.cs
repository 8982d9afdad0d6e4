using Lanretor.Util;
using UnityEngine;
using UnityEngine.UI;

// A machine's start panel: shows the high score kept in the stat highScoreStat
public class StartPanel : MonoBehaviour
{
    public string highScoreStat;
    public Text highScoreText;

    public void UpdateInfo()
    {
        // Needs the account's save data to exist; the stat's value is shown unformatted.
        highScoreText.text = SingletonBehaviour<AccountManager>.Instance.SaveData.GetStat(highScoreStat).ToString();
    }
}
