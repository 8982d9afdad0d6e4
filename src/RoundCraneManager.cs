/*
 * Supplies the base crane manager's hooks: it restores saved food crane items into the spawner,
 * records play and belt-prize stats for achievement checks, hands collected prizes on, and lists
 * live machine items.
 */
using System;
using System.Collections.Generic;
using Lanretor;
using Lanretor.Util;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class RoundCraneManager : CraneManager
{
	protected override void LoadSavedItems()
	{
		// Returns early before account data is ready, so nothing spawns from save data.
		if(!SingletonBehaviour<AccountManager>.Instance.IsInitialized)
			return;
		
		if(SingletonBehaviour<AccountManager>.Instance.SaveData.FoodCraneItems.Count > 0)
			craneSpawner.SpawnInitial(SingletonBehaviour<AccountManager>.Instance.SaveData.FoodCraneItems);
	}

	protected override void RecordGamePlayed()
	{
		SingletonBehaviour<AccountManager>.Instance.SaveData.SetStat("OC_Play", 1);
		Grid.achievementReporter.CheckStat("OC_Play");
	}

	protected override void CollectPrize(CraneItem item)
	{
		var beltItem = item.gameObject.GetComponent<BeltItem>();
		// Only items that also carry a belt item component count toward the belt prize stat.
		if(beltItem != null)
		{
			SingletonBehaviour<AccountManager>.Instance.SaveData.IncrementStat("OC_Belt_Prize_Earned", 1);
			Grid.achievementReporter.CheckStat("OC_Belt_Prize_Earned");
		}
		Grid.prizeManager.CollectPrize(item.key, "octo_claw");
		prizesCollected++;
	}

	protected override List<BaseItem> GetMachineItems()
	{
		List<BaseItem> machineItems = new List<BaseItem>(); 
		foreach(GameObject item in craneSpawner.items)
		{
			// Skips destroyed or empty spawner entries; items without a crane item component are
			// also left out.
			if(item == null)
				continue;
			
			var craneItem = item.GetComponent<CraneItem>();
			if(craneItem != null)
				machineItems.Add(craneItem);
		}
		
		return machineItems;
	}
}
