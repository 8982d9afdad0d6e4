/*
 * Scroller cell that shows the item of one SingleShopRow and records itself as the last selected
 * cell when tapped. SetData fills whichever optional fields are assigned. ShowItem is an empty
 * virtual hook for subclasses.
 */
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;

public class ShopSingleItemCellView : EnhancedScrollerCellView
{
    public Image itemSprite;
    public Text itemName;
    public Text itemQty;
    public Text itemPrice;

    protected ShopItem item;

    public virtual void SetData(SingleShopRow rowData)
    {
        item = rowData.item;
        if ( itemSprite != null )
        {
            itemSprite.sprite = item.itemSprite;
            itemSprite.SetNativeSize();
        }

        if( itemName != null )
        {
            itemName.text = item.itemName;
        }

        if( itemQty != null )
        {
            // The "0" format prints the quantity with no padding, so 5 shows as "x5".
            itemQty.text = "x" + item.qty.ToString("0");
        }

        // rewarded items should have 0 cost and its reflected in UI
        if ( item.cost > 0 ) {
            // The "00" format pads to at least two digits and rounds away decimals: 5 shows as
            // "05" and 12.6 as "13".
            itemPrice.text = item.cost.ToString("00");
        }
    }

    /// <summary>
    /// Static, so one reference is shared by every instance of this cell type.
    /// </summary>
    public static ShopSingleItemCellView lastSelected = null;

    public void SelectShopItem()
    {
        lastSelected = this;
        ShowItem();
    }

    protected virtual void ShowItem()
    {
    }
}
