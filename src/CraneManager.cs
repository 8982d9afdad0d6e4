/*
 * Runs a claw machine. The first button hold of a play pays gameCost; holds and releases then go
 * to the input manager, which raises the Open phase to start the grab. From there the claw runs a
 * chain of callbacks: open, lower, close, raise, go to the drop, open, return, close. EndPlay then
 * clears isPlaying so the next hold pays again. A prize landing in the collector is recorded and
 * destroyed, and a prize already owned also pays coins.
 */
using System.Collections.Generic;
using Lanretor.Util;
using UnityEngine;

// A claw machine (the UFO Catcher; the Octo Claw extends it): a play costs coins, the input manager steers the claw,
// the grab runs the claw's sequence, and the prizes that fall into the collector are won
public class CraneManager : PAGameScene
{
	public int gameCost = 1;

	public Claw claw;
	public CraneInputManager inputManager;
	public CraneButton craneButton;
	public CraneCollector collector;
	public CraneSpawner craneSpawner;

	protected int prizesCollected;
	private int coinsSpent;
	private int coinsEarned;
	private bool isPlaying;

	void Start()
	{
		// Start wires these events before it restores saved items and sets the first button
		// sprite.
		inputManager.OnHandleInput += OnHandleInput;
		craneButton.OnHold += DidHoldButton;
		craneButton.OnRelease += DidReleaseButton;
		collector.OnCollect += OnCollectItem;

		LoadSavedItems();
		craneButton.SetState(inputManager.GetCraneButtonState());
	}

	protected virtual void LoadSavedItems()
	{
		// Saved items are skipped until the account is ready; the spawner then starts as it is.
		if(!SingletonBehaviour<AccountManager>.Instance.IsInitialized)
			return;

		if(SingletonBehaviour<AccountManager>.Instance.SaveData.CraneItems.Count > 0)
			craneSpawner.SpawnInitial(SingletonBehaviour<AccountManager>.Instance.SaveData.CraneItems);
	}

	protected virtual void RecordGamePlayed()
	{
	}

	protected virtual void CollectPrize(CraneItem item)
	{
		Grid.prizeManager.CollectPrize(item.key, "ufo_catcher");
		prizesCollected++;
	}

	protected override List<BaseItem> GetMachineItems()
	{
		List<BaseItem> machineItems = new List<BaseItem>();
		// Entries that were destroyed read as null and are skipped.
		foreach(GameObject item in craneSpawner.items)
		{
			if(item != null)
				machineItems.Add(item.GetComponent<CraneItem>());
		}
		return machineItems;
	}

	protected override int GetCoinsEarned()
	{
		return coinsEarned;
	}

	protected override int GetCoinsSpent()
	{
		return coinsSpent;
	}

	protected override int GetPrizesCollected()
	{
		return prizesCollected;
	}

	// The first hold of a play pays for it
	void DidHoldButton()
	{
		if(!isPlaying)
		{
			// With 0 coins and gameCost 1, the no-coins modal shows and the hold never reaches the
			// input manager.
			if(Grid.coinManager.Coins < gameCost)
			{
				Grid.modalManager.ShowModal(ModalGroupType.NoCoinsWarning);
				return;
			}

			Grid.coinManager.UseCoin(gameCost);
			coinsSpent += gameCost;
			isPlaying = true;
			RecordGamePlayed();
		}

		inputManager.DidHoldButton();
		craneButton.SetState(inputManager.GetCraneButtonState());
	}

	void DidReleaseButton()
	{
		if(isPlaying)
		{
			inputManager.DidReleaseButton();
			craneButton.SetState(inputManager.GetCraneButtonState());
		}
	}

	void OnHandleInput(CraneMachinePhase phase)
	{
		if(phase == CraneMachinePhase.Open)
		{
			claw.ActivateRays(true);
			// The claw opens, then lowers; DidLower continues the chain from the bottom.
			claw.OpenClaw(() => claw.Lower(DidLower));
		}
	}

	void DidLower()
	{
		claw.CloseClaw(() => {
			claw.ActivateRays(false);
			claw.ActivateMagnet(true);
			claw.Raise(() => claw.GoToDrop(DidReachDrop));
		});
	}

	void DidReachDrop()
	{
		claw.OpenClaw(() => {
			claw.ActivateMagnet(false);
			// The return to start uses the fast speed, and the claw closes before EndPlay runs.
			claw.ReturnToStart(() => claw.CloseClaw(EndPlay), true);
		});
	}

	void EndPlay()
	{
		isPlaying = false;
		inputManager.ResetState();
		craneButton.SetState(inputManager.GetCraneButtonState());
	}

	// A prize already won pays coins instead
	void OnCollectItem(CraneItem item)
	{
		// This is read before CollectPrize, so it reflects whether the prize was owned before this
		// catch.
		bool isDuplicate = SingletonBehaviour<AccountManager>.Instance.SaveData.HasCollectedPrize(item.key);
		CollectPrize(item);
		if(isDuplicate)
		{
			// A duplicate pays the rewards manager's duplicatePrizeReward and counts it in
			// coinsEarned.
			Grid.coinManager.AddCoin(Grid.rewardsManager.duplicatePrizeReward);
			coinsEarned += Grid.rewardsManager.duplicatePrizeReward;
		}

		// The item is removed from the spawner's list before it is destroyed, so GetMachineItems
		// no longer sees it.
		craneSpawner.items.Remove(item.gameObject);
		Destroy(item.gameObject);
	}
}
