/*
 * Fills one shop list cell from a ShopItem and passes a tap on to the shop manager. SetItem stores
 * the item and then fills the name, sprite, quantity and price. UpdateSprite and ShowItem read
 * that stored item, so SetItem must run first.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopItemCell : MonoBehaviour
{
    public Image itemSprite;
    public Text nameText;
    public Text amountText;
    public Text priceText;

    private ShopItem item;

    public void SetItem( ShopItem shopItem )
    {
        item = shopItem;

        string theText = Grid.languageController.GetText(shopItem.localizationKey);
        // The name label keeps its old text when the localization lookup returns null or when no
        // label is assigned.
        if( theText != null && nameText != null )
            nameText.text = theText;

        UpdateSprite();

        if (amountText != null) {
            amountText.enabled = true;
            amountText.text = shopItem.GetQtyString();
        }

        // Items with a cost of zero or less leave the price label untouched.
        if (shopItem.cost > 0) {
            priceText.text = shopItem.localizedPriceString;
        }
    }

    public void UpdateSprite()
    {
        if (item.GetItemSprite() != null) {
            itemSprite.sprite = item.GetItemSprite();
            itemSprite.SetNativeSize();
        }
    }

    public void SelectShopItem()
    {
        ShowItem();
    }

    protected void ShowItem()
    {
        Grid.shopManager.ShowItem(item);
    }

    public ShopItem Item { get { return item; } }
}
