/*
 * A power-up's use and its timed end, exposed as events that cannot be subscribed twice. Use
 * raises the use event and, when duration is above zero, schedules EndPowerupDuration through
 * Invoke so the end event fires duration seconds later. Initialize cancels any end still pending.
 */
using System;
using UnityEngine;

// A machine's power-up button: raises its use event when used, and its end event when its duration (if any) runs out
public class BasePowerup : MonoBehaviour
{
    public PowerupType powerupType;
    public float duration;

    Action _onUsePowerupEvent, _onEndPowerupDurationEvent;

    public event Action OnUsePowerupEvent
    {
        add
        {
            // Removing the handler before adding it means a repeated subscribe leaves exactly one
            // copy.
            _onUsePowerupEvent -= value;
            _onUsePowerupEvent += value;
        }
        remove
        {
            _onUsePowerupEvent -= value;
        }
    }

    public event Action OnEndPowerupDurationEvent
    {
        add
        {
            _onEndPowerupDurationEvent -= value;
            _onEndPowerupDurationEvent += value;
        }
        remove
        {
            _onEndPowerupDurationEvent -= value;
        }
    }

    protected void Initialize()
    {
        CancelInvoke("EndPowerupDuration");
    }

    /// <summary>
    /// The base version ignores amount.
    /// </summary>
    public virtual void Use(int amount)
    {
        if (_onUsePowerupEvent != null)
        {
            _onUsePowerupEvent();
        }

        // A duration of zero or less raises no end event at all.
        if (duration > 0)
        {
            Invoke("EndPowerupDuration", duration);
        }
    }

    void EndPowerupDuration()
    {
        if (_onEndPowerupDurationEvent != null)
        {
            _onEndPowerupDurationEvent();
        }
    }
}
