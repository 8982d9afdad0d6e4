/*
 * Scriptable shop row asset that carries a header's fallback name and the localization key for its
 * text.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Shop/HeaderShopRow", order = 1)]
[System.Serializable]
public class HeaderShopRow : ShopRow
{
	public string headerName;
	public string localizationKey;
}
