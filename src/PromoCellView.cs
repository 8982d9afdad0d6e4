/*
 * Shop cell for a promo item. It shows the promo amount as the price and puts localized promo text
 * before the item's name. Tapping the cell opens the item through the shop manager.
 */
using EnhancedUI.EnhancedScroller;
using Lanretor.Util;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

public class PromoCellView : ShopSingleItemCellView {
	public Button shopButton;
	private PromoShopItem promoItem;

	private void Awake() {
	}

	protected override void ShowItem() {
		Grid.shopManager.ShowItem (this.item);
	}

	/// <summary>
	/// This method is not marked override, so it hides the base SetData; calls made through a
	/// base-typed reference run the base version instead.
	/// </summary>
	public void SetData(SingleShopRow rowData) {
		base.SetData (rowData);

		this.promoItem = (PromoShopItem)this.item;
		this.itemPrice.text = this.promoItem.amount.ToString ("0");

		string promoName = Grid.languageController.GetText (promoItem.localizationKey);
		if (promoName != null && this.itemName != null) {
			this.itemName.text = promoName + " " + this.promoItem.itemName;
		}
	}
}
