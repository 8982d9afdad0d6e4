/*
 * Shop item asset whose coin reward is rolled from a range.
 */
using UnityEngine;

[CreateAssetMenu]
[System.Serializable]
public class RandomCoinShopItem : ShopItem
{
	public Vector2 coinRange;

	public int GetCoins {
		get {
			// Adding one makes y inclusive; x 1 and y 3 yield 1 to 3.
			int coins = Random.Range ((int)coinRange.x, (int)coinRange.y + 1);
			return coins;
		}
	}
}
