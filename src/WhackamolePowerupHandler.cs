/*
 * Handles power-up requests for the game and tracks which timed effects are currently active.
 * UsePowerup checks stock, lets the delegate veto the use, spends one unit and records usage
 * stats. Each power-up's own use and end events feed ActivatePowerup and DeactivatePowerup. Mighty
 * Mallet acts at once through the machine. Zero Gravity and Lucky Whacker are kept in a list that
 * the machine queries through IsPowerupActivated.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Lanretor.Recycler;
using Lanretor.Util;

public class WhackamolePowerupHandler : MonoBehaviour
{
    public IWhackamolePowerupHandler _delegate;
    
    public Whackamole machine;
    
    public WhackamolePowerup[] powerups;
    
    /// <summary>
    /// Created in Start, so DeactivatePowerup guards against it still being null.
    /// </summary>
    private List<PowerupType> activatedPowerups;

    public event Action<WhackamolePowerup> OnNoPowerup
    {
        add
        {
            // Removing before adding keeps a handler from being registered twice; subscribing the
            // same handler again leaves one copy.
            _onNoPowerup -= value;
            _onNoPowerup += value;
        }
        remove
        {
            _onNoPowerup -= value;
        }
    }
    private Action<WhackamolePowerup> _onNoPowerup;
    private GameObject antiGravityEffect;
    public Transform gravityPowerTransform;

    public IWhackamolePowerupHandler Delegate
    {
        get { return _delegate; }
        set { _delegate = value; }
    }

    void Awake()
    {
    }
    
    void Start()
    {
        activatedPowerups = new List<PowerupType>();
        foreach(WhackamolePowerup powerup in powerups)
        {
            // Each lambda captures that iteration's power-up, so the events from each button
            // activate or deactivate its own type.
            powerup.OnEndPowerupDurationEvent += delegate() {
                DeactivatePowerup(powerup.powerupType);
            };
            
            powerup.OnUsePowerupEvent += delegate() {
                ActivatePowerup(powerup.powerupType);
            };
        }
    }

    public void UsePowerup(WhackamolePowerup powerup)
    {
        // An out-of-stock request raises OnNoPowerup and stops before the delegate is consulted.
        if(!powerup.HasStock())
        {
            if (_onNoPowerup != null)
            {
                _onNoPowerup(powerup);
            }
            return;
        }
        
        // With no delegate set, the use goes ahead without the board check.
        if (_delegate != null && _delegate.CanUsePowerup(powerup) == false) {
            return;
        }

        // Always spends exactly one unit; the event wiring in Start then drives ActivatePowerup.
        powerup.Use(1);
        
        if (_delegate != null)
        {
            _delegate.OnUsePowerup(powerup);
        }
        
        // Every use counts toward the general Powerup_Used stat and then toward its per-type stat.
        AccountManager.Instance.SaveData.IncrementStat("Powerup_Used", 1);
        Grid.achievementReporter.CheckStat("Powerup_Used");
        
        // Powerup usage tracks
        switch (powerup.powerupType) {
            case PowerupType.AW_MightyMallet:
                AccountManager.Instance.SaveData.IncrementStat("AW_MightyMallet_Used", 1);
                Grid.achievementReporter.CheckStat("AW_MightyMallet_Used");
                break;
            case PowerupType.AW_ZeroGravity:
                AccountManager.Instance.SaveData.IncrementStat("AW_ZeroGravity_Used", 1);
                Grid.achievementReporter.CheckStat("AW_ZeroGravity_Used");
                break;
            case PowerupType.AW_LuckyWhacker:
                AccountManager.Instance.SaveData.IncrementStat("AW_LuckyWhacker_Used", 1);
                Grid.achievementReporter.CheckStat("AW_LuckyWhacker_Used");
                break;
            default:
                break;
        }

    }
    
    public void ActivatePowerup(PowerupType powerupType)
    {
        switch (powerupType)
        {
            case PowerupType.AW_MightyMallet:
                // Mighty Mallet has an instant effect and is never added to the list, so
                // IsPowerupActivated is false for it.
                machine.MightyMallet();
                break;
            case PowerupType.AW_ZeroGravity:
                // Zero Gravity stays listed until DeactivatePowerup removes it. Meanwhile its
                // particle effect is shown and the machine floats the poppers.
                activatedPowerups.Add(powerupType);
                
                SpawnGravityParticles();
                machine.ToggleAntiGravity(true);
                break;
            case PowerupType.AW_LuckyWhacker:
                activatedPowerups.Add(powerupType);
                break;
            default:
                break;
        }
    }

    public void DeactivatePowerup(PowerupType powerupType)
    {
        if (activatedPowerups == null) {
            return;
        }
        
        switch (powerupType)
        {
            case PowerupType.AW_MightyMallet:
                break;
            case PowerupType.AW_ZeroGravity:
                activatedPowerups.Remove(powerupType);
                // Destroys the effect that SpawnGravityParticles created and then returns the
                // poppers from floating.
                Destroy(antiGravityEffect);
                machine.ToggleAntiGravity(false);
                break;
            case PowerupType.AW_LuckyWhacker:
                activatedPowerups.Remove(powerupType);
                break;
            default:
                break;
        }
    }

    public bool IsPowerupActivated(PowerupType powerupType)
    {
        // True when the type appears anywhere in the list.
        return activatedPowerups.Exists(x => x == powerupType);
    }
    
    public void ResetPowerups()
    {
        // Only finishes each power-up's cooldown; the active list is left as it is here.
        foreach(WhackamolePowerup powerup in powerups)
        {
            powerup.ResetPowerup();
        }
    }

    void SpawnGravityParticles()
    {
        // The effect comes from the object recycler and is placed at the gravity transform's
        // position and rotation.
        antiGravityEffect = ObjectRecycler.Spawn("gravity_particles");
        antiGravityEffect.transform.position = gravityPowerTransform.position;
        antiGravityEffect.transform.rotation = gravityPowerTransform.rotation;
    }
}
