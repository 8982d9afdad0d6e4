/*
 * Powerup button that links a Cooldown, a Quantity stock display and the global powerup manager.
 * Use works only while the button is enabled, not cooling down and holding enough stock. It then
 * starts the cooldown, takes the amount from both the local and global counts, raises
 * OnUsePowerupEvent and disables itself until EnablePowerup is called. Stock counts refresh from
 * the manager's update event, and the cooldown callbacks drive the fill image and
 * OnEndPowerupDurationEvent.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

[RequireComponent(typeof(Cooldown))]
public class HoopPowerUp : BasePowerup, ICooldown
{
	public Cooldown cooldown;
	public Quantity quantity;
	
	private bool isEnabled = true;
	private Animator iconAnimator;
    public Image enabledImage;

    [System.Serializable]
    public class WhackamolePowerupEvent : UnityEvent { };
    public WhackamolePowerupEvent OnUsePowerupEvent;
    public WhackamolePowerupEvent OnEndPowerupDurationEvent;

    void Start ()
    {
        cooldown = GetComponent<Cooldown>();
        cooldown.cooldownDelegate = this;
        iconAnimator = GetComponent<Animator>();

        SetCount();
        Grid.powerupManager.OnUpdatePowerup += UpdatePowerup;
    }

    void OnDestroy ()
    {
        Grid.powerupManager.OnUpdatePowerup -= UpdatePowerup;
    }

    /// <summary>
    /// The manager broadcasts updates for every type, so only matching ones refresh this count.
    /// </summary>
    void UpdatePowerup (PowerupManager powerupManager, PowerupType powerupType)
    {
        if (this.powerupType == powerupType)
        {
            SetCount();
        }
    }

    public void SetCount ()
    {
        int count = Grid.powerupManager.GetCount(powerupType);
        quantity.SetCount(count);
    }
	
	public void EnablePowerup()
	{
        isEnabled = true;
	}

	public void OnCooldownTimer (float percentage)
	{
        if (enabledImage != null)
        {
            enabledImage.fillAmount = percentage;
        }
	}
	
	public void OnCooldownFinished()
	{
        if (iconAnimator != null)
        {
            iconAnimator.SetTrigger("enable");
        }

        if (OnEndPowerupDurationEvent != null)
        {
            OnEndPowerupDurationEvent.Invoke();
        }
	}
	
    private bool CanUse (int amount)
	{
        return isEnabled && !cooldown.IsOnCooldown && quantity.CanUse(amount);
	}

    /// <summary>
    /// Reports the enabled flag set by Use and EnablePowerup, not the Cooldown timer.
    /// </summary>
    public bool IsOnCooldown()
    {
        return !isEnabled;
    }

    public bool HasStock()
    {
        return quantity.CanUse(1);
    }

	/// <summary>
	/// The base call runs before the checks, so it happens even when the powerup cannot be used.
	/// </summary>
	public override void Use (int amount)
	{
        base.Use(amount);

        if (CanUse(amount))
		{
            cooldown.StartCooldown();
            quantity.Use(amount);

            Grid.powerupManager.UsePowerup(powerupType, amount);

			if (OnUsePowerupEvent != null) 
			{
				OnUsePowerupEvent.Invoke();
			}

            isEnabled = false;
        }
	}

    /// <summary>
    /// Ends the cooldown early; the enabled flag is left as it is.
    /// </summary>
    public void ResetPowerup ()
    {
        cooldown.FinishCooldown();
    }
}
