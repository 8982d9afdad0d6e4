/*
 * Shop cell for one powerup. It localizes the item's name and shows how many of that powerup the
 * player owns. While enabled, it subscribes to the powerup manager's update event and refreshes
 * the count only when the changed type matches its own item. Tapping the cell opens the item
 * through the shop manager.
 */
using EnhancedUI.EnhancedScroller;
using Lanretor.Util;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

public class PowerupCellView : ShopSingleItemCellView {
	public GameObject powrupQtyGrp;
	public Text powerupQty;

	protected override void ShowItem() {
		Grid.shopManager.ShowItem (this.item);
	}

	private void OnEnable() {
		Grid.powerupManager.OnUpdatePowerup += this.UpdatePowerup;
	}

	private void OnDisable() {
		Grid.powerupManager.OnUpdatePowerup -= this.UpdatePowerup;
	}

	public override void SetData (SingleShopRow rowData)
	{
		base.SetData (rowData);
		// SetData requires the row's item to be a PowerupShopItem; the cast throws otherwise.
		PowerupShopItem powerupItem = (PowerupShopItem)this.item;
		this.UpdatePowerupQty (powerupItem);

		string text = Grid.languageController.GetText (powerupItem.localizationKey);
		// A null lookup keeps the name that the base class set.
		if (text != null && this.itemName != null) {
			this.itemName.text = text;
		}
	}

	void UpdatePowerup (PowerupManager powerupManager, PowerupType powerupType)
	{
		// The type check skips refreshes while the cell holds no powerup item.
		if (this.item is PowerupShopItem) {
			PowerupShopItem powerupShopItem = (PowerupShopItem)this.item;
			if (powerupShopItem.powerupType == powerupType) {
				this.UpdatePowerupQty (powerupShopItem);
			}
		}
	}

	private void UpdatePowerupQty (PowerupShopItem powerupItem)
	{
		int qty = Grid.powerupManager.GetCount (powerupItem.powerupType);
		// A count of zero or less hides the badge; otherwise N0 adds group separators, so 1234
		// shows as 1,234 in cultures that use commas.
		if (qty < 1) {
			this.powrupQtyGrp.SetActive (false);
		} else {
			this.powrupQtyGrp.SetActive (true);
			this.powerupQty.text = qty.ToString ("N0");	
		}
	}
}
