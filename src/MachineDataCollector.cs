using System.Collections.Generic;
using Lanretor.Util;
using UnityEngine;

// Keeps the items left in a machine in the save data, so that they are spawned again next time
public class MachineDataCollector : MonoBehaviour
{
	public enum MachineItems { Crane, FoodCrane, CoinDozer }

	public MachineItems machineItems;

	public void CollectData(List<BaseItem> items)
	{
		PlayerData saveData = SingletonBehaviour<AccountManager>.Instance.SaveData;
		switch (machineItems)
		{
			case MachineItems.Crane:
				saveData.CraneItems.Clear();
				items.ForEach(saveData.AddCraneItem);
				break;
			case MachineItems.FoodCrane:
				saveData.FoodCraneItems.Clear();
				items.ForEach(saveData.AddFoodCraneItem);
				break;
			case MachineItems.CoinDozer:
				saveData.CoinDozerItems.Clear();
				items.ForEach(saveData.AddCoinDozerItem);
				break;
		}
	}
}
