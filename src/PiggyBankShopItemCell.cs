/*
 * Keeps a piggy bank shop cell in step with the piggy bank timer. On Start, and on each piggy bank
 * update event, it copies the timer's coin total into the item, shows the total and asks the
 * sibling ShopItemCell to refresh its sprite. Both listeners are held only while the cell is
 * enabled. Buying the piggy bank item resets the timer's coins, and the timer's update event then
 * refreshes this cell.
 */
using EnhancedUI.EnhancedScroller;
using Lanretor.Util;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

public class PiggyBankShopItemCell : MonoBehaviour {
	public ShopItemCell shopItemCell;
	public Text piggyBankTotalCoins;

	private PiggyBankShopItem piggyBankItem;

	private void Start() {
		// The assigned cell must hold a PiggyBankShopItem, or this cast throws.
		this.piggyBankItem = (PiggyBankShopItem)shopItemCell.Item;
		this.UpdatePiggyBankItemCell ();
	}

	private void OnEnable() {
		SingletonBehaviour<EventManager>.Instance.AddListener<OnBuyItemEvent> (OnBuyItem);
		SingletonBehaviour<EventManager>.Instance.AddListener<OnUpdatePiggyBankEvent> (OnUpdatePiggyBank);
	}

	private void OnDisable() {
		SingletonBehaviour<EventManager>.Instance.RemoveListener<OnBuyItemEvent> (OnBuyItem);
		SingletonBehaviour<EventManager>.Instance.RemoveListener<OnUpdatePiggyBankEvent> (OnUpdatePiggyBank);
	}

	private void UpdatePiggyBankItemCell() {
		int coins = Grid.piggyBankTimer.GetPiggyBankCoins ();
		// The item picks its sprite tier from noOfCoins, so the new total is stored before the
		// sprite refresh below.
		this.piggyBankItem.noOfCoins = coins;

		this.SetCoins(piggyBankItem.noOfCoins);

		shopItemCell.UpdateSprite ();
	}

	private void OnUpdatePiggyBank (OnUpdatePiggyBankEvent aEvent) {
		this.UpdatePiggyBankItemCell ();
	}

	private void OnBuyItem (OnBuyItemEvent aEvent) {
		// Only this one item key triggers a reset; every other purchase is ignored.
		if (aEvent.ItemKey == "coins_piggybank1") {
			Grid.piggyBankTimer.ResetPiggyBank ();
		}
	}

	private void SetCoins(int coins) {
		if (this.piggyBankTotalCoins != null) {
			this.piggyBankTotalCoins.text = coins.ToString();
		}
	}
}
