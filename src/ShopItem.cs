/*
 * Asset describing one shop product: its keys, store codes, sprite, quantity, cost and a localized
 * price string. How the cost is formatted depends on the item type. Virtual sprite and quantity
 * accessors let derived items change what is displayed. PurchasedShopItem pairs an item with a
 * bought quantity so the total cost can be computed.
 */
using Lanretor.Util;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEngine.Events;

[System.Serializable]
[CreateAssetMenu]
public class ShopItem : ScriptableJSONObject
{
    public string key;
    public string localizationKey;
    public CostType costType;
    public string itemStoreCode;
    public string discountedStoreCode;
    public ItemType itemType;
    public Sprite itemSprite;
    public string itemName;
    [Multiline]
    public string itemDescription;
    public int qty;
    public float cost;
    public string localizedPriceString;

    public bool isBestValue;
    public bool isMostPopular;

    public string GetCostString()
    {
        // Coin, Chest and Membership items show cost as currency in the current culture, for
        // example 1.99 as "$1.99" under en-US. Every other type shows a whole number with group
        // separators, so 1500 becomes "1,500". GetCostFormat returns the same format strings, so
        // the two switches must stay in step.
        switch (itemType) {
            case ItemType.Coin:
            case ItemType.Chest:
            case ItemType.Membership:
                return cost.ToString("C");
            default:
                return cost.ToString("N0");
        }
    }

    public string GetCostFormat()
    {
        switch (itemType) {
            case ItemType.Coin:
            case ItemType.Chest:
            case ItemType.Membership:
                return "C";
            default:
                return "N0";
        }

    }

    public virtual Sprite GetItemSprite()
    {
        return itemSprite;
    }

    public virtual string GetQtyString()
    {
        // Base items show no quantity; ShopItemCell writes this value into its amount label.
        return string.Empty;
    }

    public class ShopItemEvent : UnityEvent
    {

    }

    public class PurchasedShopItem
    {
        public ShopItem shopItem;
        public int qty;

        public PurchasedShopItem(ShopItem shopItem, int qty)
        {
            this.shopItem = shopItem;
            this.qty = qty;
        }

        public float GetTotalCost()
        {
            // Multiplies the unit cost by the quantity: a cost of 0.99 with qty 3 gives about
            // 2.97, with float rounding possible.
            return shopItem.cost * qty;
        }
    }
}
