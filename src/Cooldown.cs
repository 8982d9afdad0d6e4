using UnityEngine;

// What a power-up button does as its cooldown runs and ends
public interface ICooldown
{
    void EnablePowerup();
    void OnCooldownTimer(float percentage);
    void OnCooldownFinished();
}

// A power-up button's cooldown: after StartCooldown it reports its progress each frame for cooldownTime seconds
public class Cooldown : MonoBehaviour
{
    public float cooldownTime = 10f;
    public ICooldown cooldownDelegate;

    float _timeLeft;

    public bool IsOnCooldown
    {
        get { return _timeLeft > 0; }
    }

    public void StartCooldown()
    {
        _timeLeft = cooldownTime;
    }

    public void FinishCooldown()
    {
        if (!IsOnCooldown)
            return;

        _timeLeft = 0;
        Finish();
    }

    void Update()
    {
        if (!IsOnCooldown)
            return;

        _timeLeft -= Time.deltaTime;

        if (_timeLeft > 0)
            cooldownDelegate.OnCooldownTimer(1f - _timeLeft / cooldownTime);
        else
            Finish();
    }

    void Finish()
    {
        cooldownDelegate.EnablePowerup();
        cooldownDelegate.OnCooldownFinished();
    }
}
