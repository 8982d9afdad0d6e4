/*
 * Shop item asset pairing a game type with a powerup type.
 */
using UnityEngine;

[CreateAssetMenu]
[System.Serializable]
public class PowerupShopItem : ShopItem {
	public GameType gameType;
	public PowerupType powerupType;
}
