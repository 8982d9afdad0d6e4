/*
 * Fills a membership shop cell from the ShopItemCell on the same GameObject. On Start it takes
 * that cell's item, writes the price and then reads the membership details. If no ShopItemCell is
 * attached, nothing is set, so that component must already hold its item when this Start runs.
 */
using EnhancedUI.EnhancedScroller;
using Lanretor.Util;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

public class MembershipShopItemCell : MonoBehaviour {
	public Button shopButton;

	public GameObject timer;
	public Text daysLeft;
	public Text price;

	private ShopItem shopItem;

	private void Start() {
		ShopItemCell shopItemCell = this.gameObject.GetComponent<ShopItemCell> ();
		if (shopItemCell != null) {
			this.shopItem = shopItemCell.Item;
			this.SetPrice ();
			this.SetMembershipDetails ();	
		}
	}

	private void OnDisable() {
	}

	private void OnSetMembership () {
		SetMembershipDetails ();
	}

	private void SetMembershipDetails() {
		// This cast requires the sibling cell's item to be a MembershipShopItem; any other item
		// type throws here.
		MembershipShopItem membershipShopItem = (MembershipShopItem)this.shopItem;
		MembershipType membershipType = membershipShopItem.membershipType;
	}

	private void SetPrice() {
		// The cost is formatted with the item's own cost format string.
		this.price.text = this.shopItem.cost.ToString (this.shopItem.GetCostFormat ());
	}
}
