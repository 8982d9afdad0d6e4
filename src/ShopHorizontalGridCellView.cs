/*
 * Scroller cell that lays out one grid row. It destroys its existing children, then instantiates
 * one prefab per item, chosen by item type and row layout. Each new cell is parented here,
 * stretched with zero offsets, reset to unit scale and no rotation, and given its item through
 * ShopItemCell.
 */
using UnityEngine;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;
using System.Collections.Generic;

public class ShopHorizontalGridCellView : EnhancedScrollerCellView
{
	public GameObject coinItemCellPrefab;
	public GameObject chestItemCellPrefab;
	public GameObject memberhsipItemCellPrefab;
	public GameObject piggyBankPrefab;
	private GridRowType rowType;

	public void SetData (GridShopRow rowData)
	{
		rowType = rowData.gridRowType;
		// Clearing first keeps a reused cell from holding the previous row's items.
		RefreshCell();

		foreach (ShopItem item in rowData.items) {
			GameObject cellObj = GameObject.Instantiate (GetCellPrefab(item.itemType));
			cellObj.transform.SetParent (this.transform);
			RectTransform rect = (RectTransform)cellObj.transform;
			Vector2 currentPosition = rect.anchoredPosition;
			// Z is set to 0 so the new cell sits flat on the canvas plane.
			rect.anchoredPosition3D = new Vector3 (currentPosition.x, currentPosition.y, 0);
			rect.offsetMax = Vector2.zero;
			rect.offsetMin = Vector2.zero;
			rect.localScale = Vector3.one;
			rect.localRotation = Quaternion.identity;
			ShopItemCell itemCell = cellObj.GetComponent<ShopItemCell> ();
			itemCell.SetItem (item);
		}
	}

	void RefreshCell()
	{
		// Children are copied to a list before any are destroyed; Destroy takes effect at the end
		// of the frame, so they remain under this transform until then.
		List<GameObject> children = new List<GameObject>();
		
		foreach (Transform child in transform) {
			children.Add(child.gameObject);
		}
		
		children.ForEach (delegate(GameObject child) {
			Destroy(child);
		});
	}

	private GameObject GetCellPrefab(ItemType itemType)
	{
		switch (itemType) {
		case ItemType.Coin:
			// A coin item in a SingleLeft row uses the piggy bank prefab instead of the coin
			// prefab.
			if (rowType == GridRowType.SingleLeft)
			{
				return piggyBankPrefab;
			}
			return coinItemCellPrefab;
		case ItemType.Chest:
			return chestItemCellPrefab;
		case ItemType.Membership:
			return memberhsipItemCellPrefab;
		default:
			break;
		}

		// Any other item type returns null here, and Instantiate rejects a null original.
		return null;
	}
}
