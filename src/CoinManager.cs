/*
 * Keeps the coin count in memory, mirrored into the account's save data. Initialize loads the
 * count and the restock timer from the save; until then Update does nothing. After that it adds
 * one coin per countdown while below coinLimit, and every add or use writes the count and timer
 * back to the save data object.
 */
using System;
using Lanretor.Util;
using UnityEngine;

// Counts the time to the next free coin
[Serializable]
public class CoinTimer
{
    public float countdownTime = 60f;

    private float _timer;

    public float Timer
    {
        get { return _timer; }
        set { _timer = value; }
    }
}

// The player's coins: spent on the machines, restocked one per countdown up to the limit
public class CoinManager : BaseBehaviour
{
    public int coinLimit = 100;
    public CoinTimer coinTimer = new CoinTimer();

    private int _coins;
    private bool _isInitialized;

    public int Coins
    {
        get { return _coins; }
    }

    public void Initialize()
    {
        Sync();
        _isInitialized = true;
    }

    public void Sync()
    {
        _coins = AccountManager.Instance.SaveData.Coins;
        coinTimer.Timer = AccountManager.Instance.SaveData.CoinRestockTimer;
    }

    public void SaveData()
    {
        AccountManager.Instance.SaveData.Coins = _coins;
        AccountManager.Instance.SaveData.CoinRestockTimer = coinTimer.Timer;
    }

    void Update()
    {
        // Before initialization, or at the limit, the timer is held at zero. So a restock after
        // dropping below the limit takes a full countdown.
        if (!_isInitialized || _coins >= coinLimit)
        {
            coinTimer.Timer = 0f;
            return;
        }

        coinTimer.Timer += Time.deltaTime;
        if (coinTimer.Timer >= coinTimer.countdownTime)
        {
            // Subtracting keeps any overshoot. For example, 60.3 with a countdown of 60 leaves 0.3
            // toward the next coin.
            coinTimer.Timer -= coinTimer.countdownTime;
            AddCoin(1, true);
        }
    }

    public void AddCoin(int amount)
    {
        AddCoin(amount, false);
    }

    // A quiet add is not written to the log
    public void AddCoin(int amount, bool quiet)
    {
        _coins += amount;
        SaveData();

        if (!quiet)
        {
            Print("Added " + amount + " coins: " + _coins);
        }
    }

    /// <summary>
    /// There is no floor here. Callers such as CraneManager check Coins before spending.
    /// </summary>
    public void UseCoin(int amount)
    {
        _coins -= amount;
        SaveData();
    }
}
