/*
 * Shop row that holds a single ShopItem plus a SingleRowType subtype; ShopSingleItemCellView reads
 * its item.
 */
using UnityEngine;
using Lanretor;

[CreateAssetMenu]
[System.Serializable]
public class SingleShopRow : ShopRow
{
    public SingleRowType singleRowType;
    public ShopItem item;
}
