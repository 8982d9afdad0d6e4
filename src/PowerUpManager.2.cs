/*
 * Handles power-ups in two stages. UsePowerup checks stock and the optional delegate, spends one
 * unit, and records usage stats and achievement checks. Activate and Deactivate apply and undo
 * each type's effect on the game manager. Double-point and big-hoop power-ups stay in a list while
 * active so IsPowerupActivated can query them.
 */
using Lanretor.Util;
using System.Collections.Generic;
using UnityEngine;

public class PowerUpManager : MonoBehaviour
{
    public int timeValue;
    public HoopGameManager gameManager;

    public IHoopPowerupHandler _delegate;

    List<HoopPowerUp> _activatedPowerups;

    System.Action<HoopPowerUp> _onNoPowerup;

    public event System.Action<HoopPowerUp> OnNoPowerup
    {
        add
        {
            _onNoPowerup -= value;
            _onNoPowerup += value;
        }
        remove
        {
            _onNoPowerup -= value;
        }
    }

    public IHoopPowerupHandler Delegate
    {
        get
        {
            return _delegate;
        }
        set
        {
            _delegate = value;
        }
    }

	void Start()
	{
		// Created in Start, so Activate, Deactivate and IsPowerupActivated must run after Start.
		_activatedPowerups = new List<HoopPowerUp>();
    }

    public void UsePowerup(HoopPowerUp powerup)
    {
        // Empty stock raises OnNoPowerup and returns before the delegate is asked or any stat
        // changes.
        if (!powerup.HasStock())
        {
            if (_onNoPowerup != null)
            {
                _onNoPowerup.Invoke(powerup);
            }
            return;
        }

        // Without a delegate every stocked power-up is allowed; a refusal returns before stock is
        // spent.
        if (_delegate != null && !_delegate.CanUsePowerup(powerup))
        {
            return;
        }

        // UsePowerup does not call Activate, so the effect has to be applied separately.
        powerup.Use(1);

        // The general counter rises on every use; only the three listed types also bump their own
        // counter.
        SingletonBehaviour<AccountManager>.Instance.SaveData.IncrementStat("Powerup_Used", 1);
        Grid.achievementReporter.CheckStat("Powerup_Used");

        switch (powerup.powerupType)
        {
            case PowerupType.HH_BigHoop:
                {
                    SingletonBehaviour<AccountManager>.Instance.SaveData.IncrementStat("HH_BigHoop_Used", 1);
                    Grid.achievementReporter.CheckStat("HH_BigHoop_Used");
                    break;
                }
            case PowerupType.HH_DoublePoint:
                {
                    SingletonBehaviour<AccountManager>.Instance.SaveData.IncrementStat("HH_DoubleScore_Used", 1);
                    Grid.achievementReporter.CheckStat("HH_DoubleScore_Used");
                    break;
                }
            case PowerupType.HH_TimeBonus:
                {
                    SingletonBehaviour<AccountManager>.Instance.SaveData.IncrementStat("HH_TimeBall_Used", 1);
                    Grid.achievementReporter.CheckStat("HH_TimeBall_Used");
                    break;
                }
            default:
                break;
        }
    }
	
	public void Activate(HoopPowerUp powerup)
	{
		switch(powerup.powerupType)
		{
			case PowerupType.HH_TimeBonus:

				Grid.soundManager.PlaySFX("aw_bonus_heart");
                gameManager.TimeBall();

                break;
			
			case PowerupType.HH_DoublePoint:

                // Activating twice adds two entries, and each Deactivate removes one, so
                // IsPowerupActivated stays true until both are gone.
                _activatedPowerups.Add(powerup);
                Grid.soundManager.PlaySFX("hh_double_score");
                gameManager.ScoreMultiplier(2);

                break;
			
			case PowerupType.HH_BigHoop:

                _activatedPowerups.Add(powerup);
				Grid.soundManager.PlaySFX("hh_big_hoop");
                gameManager.BigHoop(true);

                break;
		}
	}

	public void Deactivate(HoopPowerUp powerup)
	{
		switch(powerup.powerupType)
		{
			case PowerupType.HH_TimeBonus:
				// The time bonus leaves no lasting effect to undo.
				break;
			
			case PowerupType.HH_DoublePoint:

                _activatedPowerups.Remove(powerup);
                gameManager.ScoreMultiplier(1);

                break;
			
			case PowerupType.HH_BigHoop:

                _activatedPowerups.Remove(powerup);
                gameManager.BigHoop(false);

                break;
		}
	}

    public bool IsPowerupActivated(PowerupType powerupType)
    {
        foreach (HoopPowerUp powerUp in _activatedPowerups)
        {
            if (powerUp.powerupType == powerupType)
            {
                return true;
            }
        }

        return false;
    }

    public void ResetPowerups()
    {
        // Resets every power-up the game manager lists, leaving _activatedPowerups unchanged.
        foreach (HoopPowerUp powerup in gameManager.powerups)
        {
            powerup.ResetPowerup();
        }
    }
}
