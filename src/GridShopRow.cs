/*
 * Scriptable shop row asset that pairs a grid layout kind with the list of items shown in that
 * row.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu]
[System.Serializable]
public class GridShopRow: ShopRow
{
	public GridRowType gridRowType;
	public List<ShopItem> items;
}
