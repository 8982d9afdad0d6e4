/*
 * Modal that shows one ShopItem's details and buys it. SetItem stores the item, fills whichever
 * optional fields are assigned, and then calls SetCost. BuyItem asks the shop manager whether the
 * purchase is allowed; it then either buys or logs a warning. Subclasses can override SetItem,
 * SetCost and BuyItem.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class ShopItemInfoModal : BaseModal
{
    public Image itemSprite;
    public Text itemName;
    public Text itemDescription;
    public Text itemCost;
    public Button buyButton;

    protected ShopItem shopItem;

    public virtual void SetItem( ShopItem shopItem)
    {
        this.shopItem = shopItem;

        if( itemSprite != null )
        {
            itemSprite.sprite = shopItem.GetItemSprite();
            itemSprite.SetNativeSize();
        }
        if( itemName != null )
        {
            itemName.text = shopItem.itemName;
        }
        if( itemDescription != null )
        {
            itemDescription.text = shopItem.itemDescription;
        }

        SetCost();
    }

    protected virtual void SetCost()
    {
        // Shows the stored localized price string instead of formatting the numeric cost.
        itemCost.text = shopItem.localizedPriceString;
    }

    public virtual void BuyItem()
    {
        // The quantity checked and bought is the item's own qty, not an amount the user picks.
        if (Grid.shopManager.CanBuyItem(shopItem, shopItem.qty))
        {
            Grid.shopManager.BuyItem(shopItem, shopItem.qty);
        }
        else
        {
            Debug.LogWarning("Not enough coins.");
        }
    }
}
