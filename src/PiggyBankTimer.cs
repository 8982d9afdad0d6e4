/*
 * Adds coinsPerDrop to the saved piggy bank every dropTime seconds while the account is
 * initialized and the bank holds less than maxCoins. Every change, including ResetPiggyBank,
 * raises OnUpdatePiggyBankEvent.
 */
using Lanretor.Util;
using UnityEngine;

// Drops coins into the piggy bank over time, up to its size; buying the piggy bank empties it
public class PiggyBankTimer : MonoBehaviour
{
    public int coinsPerDrop = 5;
    public float dropTime = 60f;
    public int maxCoins = 2000;

    private float _timer;

    void Update()
    {
        if (!SingletonBehaviour<AccountManager>.Instance.IsInitialized || GetPiggyBankCoins() >= maxCoins)
        {
            return;
        }

        _timer += Time.deltaTime;
        if (_timer >= dropTime)
        {
            // Subtracting keeps the leftover time, so a long frame doesn't lose it. At most one
            // drop happens per frame.
            _timer -= dropTime;
            // Clamped: with 1998 coins and drops of 5, the bank stops at 2000.
            SetPiggyBankCoins(Mathf.Min(maxCoins, GetPiggyBankCoins() + coinsPerDrop));
        }
    }

    public int GetPiggyBankCoins()
    {
        return SingletonBehaviour<AccountManager>.Instance.SaveData.PiggyBankCoins;
    }

    public void ResetPiggyBank()
    {
        SetPiggyBankCoins(0);
    }

    void SetPiggyBankCoins(int coins)
    {
        SingletonBehaviour<AccountManager>.Instance.SaveData.PiggyBankCoins = coins;
        SingletonBehaviour<EventManager>.Instance.TriggerEvent(new OnUpdatePiggyBankEvent());
    }
}
