/*
 * Stores powerup counts in the account's save data and raises an update event after each change.
 * Add, Use and Set write through the save data and then call UpdatePowerups. Any code can read a
 * count with GetCount.
 */
using System;
using Lanretor.Util;
using UnityEngine;

public class PowerupManager : BaseBehaviour
{
	public event Action<PowerupManager, PowerupType> OnUpdatePowerup
	{
		add
		{
			// Removing before adding means a handler subscribed twice is still called only once
			// per update.
			_onUpdatePowerup -= value;
			_onUpdatePowerup += value;
		}
		remove { _onUpdatePowerup -= value; }
	}
	private Action<PowerupManager, PowerupType> _onUpdatePowerup;

	public void AddPowerup(PowerupType type, int amount)
	{
		int currentAmount = SingletonBehaviour<AccountManager>.Instance.SaveData.GetPowerUp(type);
		SingletonBehaviour<AccountManager>.Instance.SaveData.SetPowerUp(type, currentAmount + amount);
		UpdatePowerups(type);
	}

	public PowerupType RandomPowerup()
	{
		int length = Enum.GetNames(typeof(PowerupType)).Length ;
		// The integer Range excludes its upper bound, so the index is 0 to count minus 1.
		return ((PowerupType) UnityEngine.Random.Range(0, length));
	}

	public void UsePowerup(PowerupType type, int amount)
	{
		int currentAmount = SingletonBehaviour<AccountManager>.Instance.SaveData.GetPowerUp(type);
		SingletonBehaviour<AccountManager>.Instance.SaveData.SetPowerUp(type, currentAmount - amount);
		UpdatePowerups(type);
	}

	public int GetCount(PowerupType type)
	{
		// Returns 0 when no save data is loaded yet.
		if (SingletonBehaviour<AccountManager>.Instance.SaveData == null) {
			return 0;
		}
		return SingletonBehaviour<AccountManager>.Instance.SaveData.GetPowerUp(type);
	}

	public void SetPowerup(PowerupType type, int amount)
	{
		SingletonBehaviour<AccountManager>.Instance.SaveData.SetPowerUp(type, amount);
		UpdatePowerups(type);
	}

	public void UpdatePowerups(PowerupType type) {
		if (_onUpdatePowerup != null) {
			_onUpdatePowerup(this, type);
		}
	}
}
