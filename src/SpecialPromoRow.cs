/*
 * Promo row asset holding start and end dates as int arrays, a purchase limit and the
 * BundleShopItem that SpecialPromoCellView shows.
 */
using UnityEngine;
using Lanretor;

[CreateAssetMenu]
[System.Serializable]
public class SpecialPromoRow : ShopRow
{
    public int[] startDate;
    public int[] endDate;
    public int purchaseLimit;
    public BundleShopItem item;
}
