/*
 * Coin shop item whose sprite depends on how many coins it currently holds.
 */
using UnityEngine;

[CreateAssetMenu]
[System.Serializable]
public class PiggyBankShopItem : CoinShopItem 
{
	public Sprite[] piggyBankSprites;

	/// <summary>
	/// There are three tiers: above 1000 coins uses index 2, 301 to 1000 uses index 1, and 300 or
	/// fewer uses index 0; for example, 500 coins picks index 1.
	/// </summary>
	public Sprite GetPiggyBankSpriteForCoins(int coins)
	{
		if (coins > 1000)
		{
			return piggyBankSprites[2];
		}
		else if (coins > 300 && coins <= 1000)
		{
			return piggyBankSprites[1];
		}
		
		return piggyBankSprites[0];
	}

	public override Sprite GetItemSprite ()
	{
		return GetPiggyBankSpriteForCoins (this.noOfCoins);
	}
}
