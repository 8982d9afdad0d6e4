/*
 * Scroller cell for a bundle promotion. It shows the bundle's left item (name, coin count and
 * sprite), creates one cell per right-hand powerup, shows the localized price and counts down to
 * the next local midnight. SetData first destroys the existing powerup children, so a reused cell
 * does not pile them up. Update recomputes the timer every frame. BuyItem opens the stored bundle
 * through the shop manager.
 */
using System;
using System.Collections.Generic;
using Lanretor;
using UnityEngine;
using UnityEngine.UI;

public class SpecialPromoCellView : EnhancedUI.EnhancedScroller.EnhancedScrollerCellView
{
    public ItemCell itemCellPrefab;
    public ItemCell randomItemCellPrefab;

    public Text itemDescription1Text;
    public Text itemDescription2Text;
    public Text coinAmout;
    public Image coinIcon;

    public Transform powerupContainer;
    public Text buttonCostText;

    public Text promoLabel;
    public Text promoTimer;

    public Localizer localizer;


    private DateTime endDate;
    private TimeSpan remainingTime;
    private BundleShopItem shopItem;
    private List<GameObject> children = new List<GameObject>();

    void Start()
    {
        // The subscription lasts from Start to OnDestroy, which removes it.
        localizer.OnLocalizeText += OnLocalizeText;
    }

    void OnDestroy()
    {
        localizer.OnLocalizeText -= OnLocalizeText;
    }

    void OnLocalizeText()
    {
        // Wraps whatever text the label currently holds in a rich-text color tag.
        promoLabel.text = "<color=#8187FFFF>"+promoLabel.text+"</color>";
    }

    public void SetData(SpecialPromoRow data)
    {
        // Unity destroys objects at the end of the frame, so the old children are still in the
        // container while the new cells are added.
        RefreshCell();
        itemDescription1Text.text = data.item.leftItem.itemName;
        coinAmout.text = data.item.leftItem.noOfCoins.ToString();
        coinIcon.sprite = data.item.leftItem.itemSprite;

        buttonCostText.text = data.item.localizedPriceString;

        shopItem = data.item;

        for (int i = 0; i < data.item.rightItems.Count; i++)
        {
            // The key is the same on every pass. "bundle_giveaway" and "bundle_starter" use the
            // random-item prefab and the "Random Power-ups" label; any other key uses the plain
            // prefab. The label is set only when rightItems has entries.
            switch( data.item.key )
            {
                case "bundle_giveaway":
                case "bundle_starter":
                    itemDescription2Text.text = "Random Power-ups";
                    var randomItemCell = Instantiate(randomItemCellPrefab, powerupContainer, false);
                    // The prefab's own local scale is overwritten, so every spawned cell ends up
                    // at unit scale under the container.
                    randomItemCell.transform.localScale = Vector3.one;
                    randomItemCell.SetData(data.item.rightItems[i].item, data.item.rightItems[i].quantity);
                    break;
                default:
                    itemDescription2Text.text = "Power-ups";
                    var itemCell = Instantiate(itemCellPrefab, powerupContainer, false);
                    itemCell.transform.localScale = Vector3.one;
                    itemCell.SetData(data.item.rightItems[i].item, data.item.rightItems[i].quantity);
                    break;

            }
        }

        // Truncates tomorrow to its date. At 15:30 on the 4th, adding a day gives 15:30 on the
        // 5th, truncating gives 00:00 on the 5th, and the timer shows "8h 30m".
        endDate = DateTime.Now.AddDays(1);
        endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day);
        SetTimer();
    }

    void Update()
    {
        SetTimer();
    }

    private void SetTimer()
    {
        remainingTime = endDate.Subtract(DateTime.Now);
        // Shows only the Hours and Minutes components; seconds are dropped, so 8h 30m 59s shows as
        // "8h 30m".
        if (promoTimer != null )
            promoTimer.text = remainingTime.Hours + "h " + remainingTime.Minutes + "m";
    }

    void RefreshCell()
    {
        children.Clear();
        // Collects the children into a list first and destroys them afterwards, rather than
        // destroying them while walking the Transform.
        foreach ( Transform child in powerupContainer)
        {
            children.Add(child.gameObject);
        }

        children.ForEach(child => Destroy(child));
    }

    public void BuyItem()
    {
        // Opens the bundle's details through the shop manager, the same path ShopItemCell uses,
        // rather than buying here.
        Grid.shopManager.ShowItem(shopItem);
    }
}
