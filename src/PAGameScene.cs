/*
 * Abstract base for a game machine scene that records this machine as last played, times play
 * across pause and resume, and saves on pause, quit and return to menu. Saving first passes the
 * subclass's machine items to the data collector, then saves the account quietly. Quitting or
 * returning to the menu also sends an analytics event with the accumulated time and
 * subclass-supplied coin and prize counts. Subclasses override the virtual getters and PauseGame
 * to supply real data and behavior.
 */
using System;
using System.Collections.Generic;
using Lanretor.Util;
using UnityEngine;
using UnityEngine.Analytics;

public abstract class PAGameScene : MonoBehaviour
{
	public MachineDataCollector dataCollector;
	
	/// <summary>
	/// Holds the sum of finished play spans; startTime marks where the current span began.
	/// </summary>
	private TimeSpan totalTimePlayed;
	private DateTime startTime;

	/// <summary>
	/// The default of null is handed unchanged to the collector by CollectData.
	/// </summary>
	protected virtual List<BaseItem> GetMachineItems ()
	{
		return null;
	}
	
	protected virtual void CollectData ()
	{
		if (this.dataCollector != null)
		{
			this.dataCollector.CollectData (this.GetMachineItems ());
		}
	}
	
	protected virtual void OnEnable ()
	{
		SingletonBehaviour<EventManager>.Instance.AddListener<OnBackPressedEvent> (this.OnBackPressed);
	}

	protected virtual void OnDisable ()
	{
		SingletonBehaviour<EventManager>.Instance.RemoveListener<OnBackPressedEvent> (this.OnBackPressed);
	}

	protected virtual void Awake ()
	{
		this.InitGameScene ();
	}

	protected virtual void InitGameScene ()
	{
		startTime = DateTime.Now;

		// The last-played machine is stored only once the account manager reports it is
		// initialized.
		if (SingletonBehaviour<AccountManager>.Instance.IsInitialized)
		{
			SingletonBehaviour<AccountManager>.Instance.SaveData.LastGamePlayed = (int)Grid.gameManager.LoadedGameScene.gameMachine;
		}
	}
	
	private void OnApplicationPause (bool pause)
	{
		// Pausing folds the running span into the total before saving, and resuming restarts the
		// span, so paused time is never counted. For example, a start at 10:00, a pause at 10:05
		// and a resume at 10:20 add only five minutes.
		if (pause)
		{
			RecordTime ();
			SaveData ();
		}
		else
		{
			ResetTime ();
		}
	}

	private void OnApplicationQuit ()
	{
		this.SendMachineEvent ();
		SaveData ();
	}

	void ResetTime ()
	{
		startTime = DateTime.Now;
	}

	void RecordTime ()
	{
		TimeSpan timeSpan = DateTime.Now.Subtract (startTime);
		totalTimePlayed = totalTimePlayed.Add (timeSpan);
		ResetTime ();
	}

    protected void OnBackPressed(OnBackPressedEvent aEvent)
    {
        // Back presses are ignored while a modal is showing or the shop is loaded.
        if (!Grid.modalManager.IsShowingModal() && !Grid.gameManager.IsShopLoaded)
        {
            BackToMenu();
        }
    }

    public void LoadShop ()
    {
        Grid.gameManager.LoadShop();
        this.OnLoadShop();
    }

	protected virtual void OnLoadShop ()
	{
		this.PauseGame ();
	}
	
	protected virtual void PauseGame ()
	{
		
	}

    public void BackToMenu()
    {
        // Physics.gravity is global, so it is set back to the standard downward value before
        // leaving for the menu.
        Physics.gravity = new Vector3(0, -9.81f, 0);
        SendMachineEvent();
		SaveData ();
		Grid.gameManager.LoadMenu();
        SingletonBehaviour<EventManager>.Instance.TriggerEvent<OnExitGameMachineEvent>(new OnExitGameMachineEvent());
    }
	
	private void SaveData ()
	{
		this.CollectData ();
		SingletonBehaviour<AccountManager>.Instance.QuietSave ();
	}
	
	private void SendMachineEvent ()
	{
		// Closing the current span first makes the total include it. The total is never reset
		// here, so each later event reports the cumulative time.
		RecordTime ();
		Dictionary<string, object> machineData =
			new Dictionary<string, object> {
				{ "name", Grid.gameManager.LoadedGameScene.gameMachine.ToString () },
				{ "total_time_played", totalTimePlayed },
				{ "coins_earned", this.GetCoinsEarned () },
				{ "coins_spent", this.GetCoinsSpent () },
				{ "prizes_collected", this.GetPrizesCollected () }
			};
		
		Analytics.CustomEvent ("event_machine_use", machineData);
	}
	
	/// <summary>
	/// These getters report zero unless a subclass overrides them.
	/// </summary>
	protected virtual int GetCoinsEarned ()
	{
		return 0;
	}
	
	protected virtual int GetCoinsSpent ()
	{
		return 0;
	}
	
	protected virtual int GetPrizesCollected ()
	{
		return 0;
	}
}
