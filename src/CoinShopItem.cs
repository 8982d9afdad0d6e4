/*
 * A shop item that gives noOfCoins coins, and shows that number as its quantity text.
 */
using UnityEngine;

[CreateAssetMenu]
[System.Serializable]
public class CoinShopItem : ShopItem
{
	public int noOfCoins;

	public override string GetQtyString ()
	{
		return noOfCoins.ToString ();
	}
}
