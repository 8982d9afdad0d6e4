/*
 * Info modal for buying a powerup in a chosen quantity. SetItem fills the name, game name and
 * description from PAUtils, then starts the quantity at the item's own qty. The add and subtract
 * buttons step the quantity within 1 to 99 and redraw the cost. BuyItem asks the shop manager
 * whether the purchase is possible; if so, it buys, plays a particle reward for that quantity and
 * closes. Otherwise it raises OnPurchasePowerupFailed.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Lanretor.Util;

public class PowerupShopItemInfoModal : ShopItemInfoModal
{
	public GameObject gameNamePanel;
	public Text gameName;
	public Text itemQty;
	private int qty;

	public Button addButton;
	public Button subtractButton;
	private ParticleRewarder particleRewarder;
	public Transform particleRewarderOrigin;

	private System.Action _onPurchasePowerupFailed;
	/// <summary>
	/// The add accessor removes the handler before adding it, so subscribing the same handler twice
	/// still fires it only once.
	/// </summary>
	public event System.Action OnPurchasePowerupFailed 
	{
		add {
			_onPurchasePowerupFailed -= value;
			_onPurchasePowerupFailed += value;
		}
		remove {
			_onPurchasePowerupFailed -= value;
		}
	}

	void Start ()
	{
		// Start requires a ParticleRewarder in the scene and points its spawn point at this
		// modal's origin transform.
		this.particleRewarder = GameObject.FindObjectOfType <ParticleRewarder> ();
		this.particleRewarder.spawnPoint = this.particleRewarderOrigin;
	}

	public override void SetItem (ShopItem shopItem)
	{
		base.SetItem (shopItem);
		PowerupShopItem powerupShopItem = (PowerupShopItem)shopItem;

		if (this.itemName != null) {
			string powerupName = SingletonBehaviour<PAUtils>.Instance.GetPowerupString (powerupShopItem.powerupType);
			this.itemName.text = powerupName;
		}

		if (this.gameName != null) {
			this.gameNamePanel.SetActive(true);
			this.gameName.text = SingletonBehaviour<PAUtils>.Instance.GetGameName(powerupShopItem.gameType);
		}

		if (this.itemDescription != null) {
			string powerupDesc = SingletonBehaviour<PAUtils>.Instance.GetPowerupDescString (powerupShopItem.powerupType);
			this.itemDescription.text = powerupDesc;
		}

		// The quantity resets to the item's default each time a new item is set.
		qty = shopItem.qty;
		SetCost ();
	}

	public override void BuyItem ()
	{
		if (Grid.shopManager.CanBuyItem(shopItem, qty)) {
			Grid.shopManager.BuyItem (shopItem, qty);
			ShowReward ();
			RewardFinished();
		} else {
			if (_onPurchasePowerupFailed != null)
				_onPurchasePowerupFailed ();
		}
	}

	private void ShowReward()
	{
		GameRewardData aReward = Grid.rewardsManager.GetGameRewardDataForKey(shopItem.key);
		GameRewardDataPair rewardDataPair = new GameRewardDataPair(aReward, qty);
		particleRewarder.SetReward (rewardDataPair);
		particleRewarder.TriggerReward ();
	}

	private void RewardFinished()
	{
		Close ();
	}

	public void AddQty() {
		// The += changes qty before Clamp reads it; at 99 it becomes 100 and is clamped back to
		// 99.
		qty = Mathf.Clamp (qty+=1, 1, 99);
		OnChangeQty ();
	}

	public void SubtractQty() {
		// At 1 it drops to 0 and is clamped back to 1, so the quantity stays between 1 and 99.
		qty = Mathf.Clamp (qty-=1, 1, 99);
		OnChangeQty ();
	}

	void OnChangeQty () {
		SetCost ();
	}

	protected override void SetCost ()
	{
		// SetCost can run from the quantity buttons, so it returns early while no item is set.
		if (shopItem == null) {
			return;
		}

		if (itemQty != null) {
			this.itemQty.text = "x" + qty.ToString ("N0");	
		}
		
		if (itemCost != null) {
			// The total is quantity times unit cost; for example, 3 at a cost of 50 shows 150 in
			// the item's cost format.
			this.itemCost.text = (qty * shopItem.cost).ToString (shopItem.GetCostFormat ());
		}
	}
}
