/*
 * Connects one power-up button to its cooldown, its stock count and its sounds. Start wires the
 * Cooldown component back to this object and subscribes to the global power-up manager so the
 * shown count follows stock changes. Use only spends stock when the button is enabled, the
 * cooldown is idle and quantity allows it. It then disables itself until the cooldown calls
 * EnablePowerup again.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Cooldown))]
public class WhackamolePowerup : BasePowerup, ICooldown {

	public Cooldown cooldown;
	public Quantity quantity;

	private Animator iconAnimator;
	public Image enabledImage;
    
    public AudioSource buttonSource;
    public AudioSource powerupSource;
    public string audioKey;

    /// <summary>
    /// Goes false on every successful Use and only returns to true through EnablePowerup, so it
    /// gates reuse separately from cooldown.IsOnCooldown.
    /// </summary>
    bool isEnabled = true;

	void Start () {
        Initialize();
		// The field is overwritten from the required component, so whatever was assigned in the
		// inspector is ignored.
		cooldown = GetComponent<Cooldown>();
		cooldown.cooldownDelegate = this;
		iconAnimator = GetComponent<Animator>();

		// Syncs the displayed quantity with the manager's stock once at startup; later changes
		// arrive through UpdatePowerup.
		SetCount();

		Grid.powerupManager.OnUpdatePowerup += UpdatePowerup;
	}

	void OnDestroy() {
		// Mirrors the subscription in Start so the manager does not keep calling into a destroyed
		// button.
		Grid.powerupManager.OnUpdatePowerup -= UpdatePowerup;
	}

	void UpdatePowerup(PowerupManager powerupManager, PowerupType powerupType) {
		// The manager broadcasts updates for every power-up type, so only matching updates refresh
		// this button's count.
		if (this.powerupType == powerupType) {
			SetCount();
		}
	}

    public void SetCount() {
        int powerupCount = Grid.powerupManager.GetCount(powerupType);
        quantity.SetCount(powerupCount);
    }

	// ICooldown

	public void EnablePowerup() {
        isEnabled = true;
	}

	public void OnCooldownTimer(float percentage) {
		if (enabledImage != null) {
			// The percentage drives the image fill as the cooldown runs.
			enabledImage.fillAmount = percentage;
		}
	}

	public void OnCooldownFinished() {
		if (iconAnimator != null) {
			iconAnimator.SetTrigger ("enable");
		}
	}


	private bool CanUse (int amount) {
		// All three gates must pass, for example stock 3, amount 1, idle cooldown and isEnabled
		// true.
		return isEnabled && !cooldown.IsOnCooldown && quantity.CanUse(amount);
	}

	public bool IsOnCooldown() {
		// Reports the isEnabled flag rather than the Cooldown component, so it stays true after
		// the timer ends until EnablePowerup runs.
		return !isEnabled;
	}

	public bool HasStock() {
		return quantity.CanUse(1);
	}

	public override void Use (int amount) {
		if (CanUse (amount)) {
			// The cooldown starts and stock is spent before base.Use runs, and the button disables
			// itself after that.
			cooldown.StartCooldown();
			quantity.Use (amount);
            Grid.powerupManager.UsePowerup(powerupType, amount);

			base.Use (amount);
            
            isEnabled = false;
            
            // Send sound
            Grid.soundManager.PlaySingle(powerupSource, audioKey);
		}
        
        // The button sound plays on every press, including presses rejected by CanUse.
        Grid.soundManager.PlaySingle(buttonSource, "common_button");

	}
    
    public void ResetPowerup()
    {
        // Forces the cooldown to its end state; isEnabled is not touched here.
        cooldown.FinishCooldown();
    }

 }
