using System.Collections.Generic;
using Lanretor.Util;
using UnityEngine;

// A shelf of a prize wall rack: holds one collection, each prize unlocked once the player has collected it
public class Shelf : MonoBehaviour
{
	private List<WallItem> items = new List<WallItem>();

	public void StockCollection(GameObject collection)
	{
		GameObject stock = Instantiate(collection, transform.position, transform.rotation, transform);
		PlayerData saveData = SingletonBehaviour<AccountManager>.Instance.SaveData;
		foreach (WallItem item in stock.GetComponentsInChildren<WallItem>()) {
			item.unlocked = saveData.HasCollectedPrize(item.key);
			item.startPosition = item.transform.position;
			item.startRotation = item.transform.rotation;
			items.Add(item);
		}
	}

	public int TotalCollected()
	{
		return items.FindAll((WallItem item) => item.unlocked).Count;
	}

	public int TotalItems()
	{
		return items.Count;
	}
}
