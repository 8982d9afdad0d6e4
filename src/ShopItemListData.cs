/*
 * Asset holding two ShopItem lists, one for shop items and one for powerups.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu]
public class ShopItemListData : ScriptableObject
{
    public List<ShopItem> shopItemList;
    public List<ShopItem> powerupList;
}
