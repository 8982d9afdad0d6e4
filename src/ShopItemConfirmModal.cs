/*
 * Shows the item's sprite at native size, together with a fixed confirmation message that ends
 * with the item's name after two line breaks.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopItemConfirmModal : MonoBehaviour
{
    public Image itemSprite;
    public Text itemDescription;

    public void ConfirmItem(ShopItem shopItem)
    {
        itemSprite.sprite = shopItem.GetItemSprite();
        itemSprite.SetNativeSize();

        string description = "You now have a\n Pocket Arcade\n" + shopItem.itemName;
        itemDescription.text = description;
    }
}
