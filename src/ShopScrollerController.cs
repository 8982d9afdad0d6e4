/*
 * Builds a flat list of shop rows for the selected tab and supplies it to a Unity EnhancedScroller
 * as that scroller's delegate. Start takes the shop data from Grid.shopManager and selects tab 0.
 * Selecting a tab flattens the tab's groups into _data, drops promo rows whose promo type is
 * already claimed, and reloads the scroller. The scroller then calls back for the cell count, each
 * row's size and a cell view, and each callback is chosen by the row's type.
 */
using UnityEngine;
using System.Collections.Generic;
using EnhancedUI.EnhancedScroller;

public class ShopScrollerController : MonoBehaviour, IEnhancedScrollerDelegate
{
    private ShopRowData shopRowData;

    private List<ShopRow> _data;

    public EnhancedScroller myScroller;
    public SpecialPromoHeaderCellView specialPromoHeaderPrefab;
    public ShopHeaderCellView shopHeaderCellViewPrefab;
    public ShopHorizontalGridCellView shopHorizontalGridCellViewPrefab;
    public ShopSingleItemCellView shopPowerupCellViewPrefab;
    public ShopSingleItemCellView shopPromoCellViewPrefab;
    public ShopSingleItemCellView shopMembershipPromoCellViewPrefab;
    public SpecialPromoCellView specialPromoCellViewPrefab;

    private int rowCount;
    public int selectedTab;
    public ShopGroupTab[] tabs;

    private List<ShopItem> _items;

    void Start()
    {
        // The delegate is set before any load, so the scroller's ReloadData callbacks reach this
        // controller.
        myScroller.Delegate = this;

        shopRowData = Grid.shopManager.shopData;

        _data = new List<ShopRow>();
        // Starting from -1 makes SelectTab(0) pass its change check and load data, even if the
        // serialized selectedTab is already 0.
        selectedTab = -1;
        SelectTab(0);
    }

    public void UpdatePromoAvailable()
    {
        RemoveClaimedPromos(_data);
        myScroller.ReloadData();
    }

    public void ReloadData()
    {
        // Needs selectedTab to be a valid index, so SelectTab must have run. LoadGroupTab already
        // reloads the scroller through UpdatePromoAvailable.
        LoadGroupTab(shopRowData.tabs[selectedTab]);
        myScroller.ReloadData();
    }

    private void RemoveClaimedPromos(List<ShopRow> rows)
    {
        // FindAll returns a separate list, so removing from rows inside the loop below does not
        // change the list being enumerated.
        List<ShopRow> promos = rows.FindAll(
            x => (x.rowType == ShopRowType.ItemSingle)
                && x is SingleShopRow
                && (x as SingleShopRow).singleRowType == SingleRowType.Promo);

        foreach (var promo in promos)
        {
            // Every Promo single row is expected to hold a PromoShopItem; any other item makes
            // this cast throw.
            var promoData = (PromoShopItem)(promo as SingleShopRow).item;
            if (Grid.rewardsManager.HasClaimedPromoType(promoData.promoType))
            {
                // List.Remove takes out only the first matching element.
                rows.Remove(promo as SingleShopRow);
            }
        }
    }

    #region EnhancedScroller Handlers

    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        return _data.Count;
    }

    /// <summary>
    /// Sizes come only from the row type, in the scroller's size units; a type not listed gets 100.
    /// </summary>
    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        switch (_data[dataIndex].rowType) {
            case ShopRowType.Header:
                return 140f;
            case ShopRowType.ItemGrid:
                return 400f;
            case ShopRowType.ItemSingle:
                return 120f;
            case ShopRowType.ItemBundle:
                return 640f;
        }
        return 100f;
    }

    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        switch (_data[dataIndex].rowType) {
            case ShopRowType.Header:
                // Only a header named exactly "Special Bundle" uses the special header prefab, and
                // that view gets no SetData call.
                if ((_data[dataIndex] as HeaderShopRow).headerName == "Special Bundle") {
                    SpecialPromoHeaderCellView specialDataCellView = scroller.GetCellView(specialPromoHeaderPrefab) as SpecialPromoHeaderCellView;
                    return specialDataCellView;
                } else {
                    ShopHeaderCellView dataCellView = scroller.GetCellView(shopHeaderCellViewPrefab) as ShopHeaderCellView;
                    dataCellView.SetData(_data[dataIndex] as HeaderShopRow);
                    return dataCellView;
                }

            case ShopRowType.ItemGrid:
                GridShopRow gridShopRow = _data[dataIndex] as GridShopRow;
                ShopHorizontalGridCellView gridView = (ShopHorizontalGridCellView)scroller.GetCellView(shopHorizontalGridCellViewPrefab);
                gridView.SetData(gridShopRow);
                return gridView;

            case ShopRowType.ItemSingle:
                SingleShopRow singleShopRow = _data[dataIndex] as SingleShopRow;
                switch (singleShopRow.singleRowType) {
                    case SingleRowType.Promo:
                        // The as-cast gives null unless the prefab's view really is a
                        // PromoCellView; on null, SetData throws.
                        PromoCellView promoCellView = scroller.GetCellView(shopPromoCellViewPrefab) as PromoCellView;
                        promoCellView.SetData(singleShopRow);
                        return promoCellView;
                    case SingleRowType.MembershipPromo:
                        ShopSingleItemCellView memPromoCellView = scroller.GetCellView(shopMembershipPromoCellViewPrefab) as ShopSingleItemCellView;
                        memPromoCellView.SetData(singleShopRow);
                        return memPromoCellView;
                    case SingleRowType.Powerup:
                        PowerupCellView powerupCellView = scroller.GetCellView(shopPowerupCellViewPrefab) as PowerupCellView;
                        powerupCellView.SetData(singleShopRow);
                        return powerupCellView;
                }
                // A single row type other than the three listed falls through to the null return.
                break;

            case ShopRowType.ItemBundle:
                SpecialPromoCellView specialPromoCellView = scroller.GetCellView(specialPromoCellViewPrefab) as SpecialPromoCellView;
                specialPromoCellView.SetData(_data[dataIndex] as SpecialPromoRow);
                return specialPromoCellView;

            default:
                break;
        }
        return null;
    }

    #endregion

    public void SelectTab( int index )
    {
        if (selectedTab != index)
        {
            // The other tab buttons are deselected first, so only the chosen one stays selected.
            // index must be valid for both tabs and shopRowData.tabs.
            for (int i = 0; i < tabs.Length; i++)
            {
                if (i != index)
                    tabs[i].Deselect();
            }
            tabs[index].Select();
            selectedTab = index;

            LoadGroupTab( shopRowData.tabs[index] );
        }
    }

    public void LoadGroupTab( ShopTab tab )
    {
        // Each group adds its header, if it has one, and then its rows. For example, one group
        // with a header and 2 rows plus one group with no header and 1 row gives 4 rows.
        _data.Clear();
        foreach ( ShopGroup group in tab.groups )
        {
            if (group.headerRow != null)
                _data.Add(group.headerRow);
            foreach(ShopRow row in group.rows)
            {
                _data.Add(row);
            }
        }
        // Claimed promos are pruned before the scroller is reloaded, so they never show up as
        // cells.
        UpdatePromoAvailable();

    }
}
