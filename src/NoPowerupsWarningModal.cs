using Lanretor.Util;
using UnityEngine.UI;

// Tells the player that a power-up has run out
public class NoPowerupsWarningModal : BaseModal
{
	public Text powerupName;

	public void SetPowerup (PowerupType powerupType)
	{
		powerupName.text = SingletonBehaviour<PAUtils>.Instance.GetPowerupString (powerupType);
	}
}
