/*
 * Adds up play time in the account save data. A start timestamp is set when user data initializes
 * and when the app resumes. On pause or quit, the time elapsed since that timestamp is added to
 * TotalTimePlayed and the account is saved quietly. Both steps are skipped while AccountManager is
 * not initialized.
 */
using UnityEngine;
using System;
using Lanretor.Util;

public class TimeTracker : MonoBehaviour
{
    private DateTime startTime;

    private void OnEnable()
    {
        SingletonBehaviour<EventManager>.Instance.AddListener<OnSyncManagerInitEvent>(OnInitUserData);
    }

    private void OnDisable()
    {
        SingletonBehaviour<EventManager>.Instance.RemoveListener<OnSyncManagerInitEvent>(OnInitUserData);
    }

    private void OnInitUserData(OnSyncManagerInitEvent aEvent)
    {
        ResetTime();
    }

    void OnApplicationPause(bool pause)
    {
        // Pausing records time, and resuming restarts the clock, so time spent in the background
        // is not counted.
        if (pause)
        {
            RecordTime();
        }
        else
        {
            ResetTime();
        }
    }

    void ResetTime()
    {
        if (!AccountManager.Instance.IsInitialized)
            return;

        startTime = DateTime.Now;
    }

    public void RecordTime()
    {
        if (!AccountManager.Instance.IsInitialized)
            return;

        UpdateTimePlayed();
        AccountManager.Instance.QuietSave();
    }

    void UpdateTimePlayed()
    {
        // Example: a session started at 10:00 and paused at 10:25 adds 25 minutes to the stored
        // total.
        TimeSpan timeSinceStart = DateTime.Now.Subtract(startTime);
        TimeSpan accountTimePlayed = AccountManager.Instance.SaveData.TotalTimePlayed;
        accountTimePlayed = accountTimePlayed.Add(timeSinceStart);
        AccountManager.Instance.SaveData.TotalTimePlayed = accountTimePlayed;
        // Moving the start to now keeps a pause followed by a quit from counting the same stretch
        // twice.
        startTime = DateTime.Now;
    }

    void OnApplicationQuit()
    {
        RecordTime();
    }
}
