/*
 * Serializable pairing of a header name with its list of shop items.
 */
using UnityEngine;
using System.Collections.Generic;
using Lanretor.Util;

[System.Serializable]
public class ShopHeader
{
	public string headerName;
	public List<ShopItem> items;

}
