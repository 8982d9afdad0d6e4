using System.Collections.Generic;
using UnityEngine;

// The prizes a bonus round of Alien Whack can give
public class PrizeItemData : ScriptableObject
{
	public List<PrizeItem> itemList;
}
