using UnityEngine;

[CreateAssetMenu]
[System.Serializable]
public class CoinShopItem : ShopItem
{
	public int noOfCoins;
}
