/*
 * Shop item asset with a promo type, free item, amount and URL.
 */
using UnityEngine;

[CreateAssetMenu]
[System.Serializable]
public class PromoShopItem: ShopItem {
	public PromoType promoType;

	public FreeItemType freeItemType;

	public int amount;

	public string url;
}
