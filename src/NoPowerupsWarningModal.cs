using Lanretor.Util;
using UnityEngine.UI;

// Tells the player that a power-up has run out, and offers to buy more
public class NoPowerupsWarningModal : PowerupShopItemInfoModal
{
	public Text powerupName;

	public void SetPowerup (PowerupType powerupType)
	{
		powerupName.text = SingletonBehaviour<PAUtils>.Instance.GetPowerupString (powerupType);
	}
}
