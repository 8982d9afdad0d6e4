/*
 * Shop item asset describing a membership's type, daily free item and chest, amount, coin discount
 * and duration.
 */
using UnityEngine;

[CreateAssetMenu]
[System.Serializable]
public class MembershipShopItem: ShopItem {
	public MembershipType membershipType;
	public FreeItemType dailyFreeItemType;
	public ChestType dailyChestType;
	public int amount;
	public float coinDiscount;
	public float duration;
}
