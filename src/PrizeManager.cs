using Lanretor.Util;
using UnityEngine;

// Records the prizes won on the machines
public class PrizeManager : MonoBehaviour
{
    public void CollectPrize(string prizeKey, string machine)
    {
        SingletonBehaviour<AccountManager>.Instance.SaveData.CollectPrize(prizeKey);
        Debug.Log("Collected prize " + prizeKey + " on " + machine);
    }
}
