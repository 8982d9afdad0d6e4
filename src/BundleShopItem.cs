/*
 * A shop item for a bundle: it has its own item id and bundle type, a coin item on the left, and
 * power-up items with quantities on the right.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu]
[System.Serializable]
public class BundleShopItem : ShopItem
{
	[System.Serializable]
	public class BundlePowerupItem
	{
		public PowerupShopItem item;
		public int quantity;
	}

	public string itemId;
	public BundleType bundleType;
	public CoinShopItem leftItem;
	public List<BundlePowerupItem> rightItems;
}
