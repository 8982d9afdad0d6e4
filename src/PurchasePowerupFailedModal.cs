using UnityEngine.UI;

// Tells the player that there are not enough coins for a power-up, and leads to the shop
public class PurchasePowerupFailedModal : BaseModal
{
	public Image itemSprite;

	public void SetPowerupItem (PowerupShopItem powerupItem)
	{
		itemSprite.sprite = powerupItem.GetItemSprite ();
		itemSprite.SetNativeSize ();
	}
}
