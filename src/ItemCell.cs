/*
 * Shows a powerup item's sprite at its native size, with the quantity written as an x-prefixed
 * count.
 */
using UnityEngine;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;

public class ItemCell : MonoBehaviour
{
	[SerializeField] private Text _quantity;
	[SerializeField] private Image _icon;

	public void SetData (PowerupShopItem item, int quantity)
	{
		_icon.sprite = item.GetItemSprite();
		_icon.SetNativeSize();
		// A quantity of 3 is shown as "x3".
		_quantity.text = "x" + quantity;
	}
}
