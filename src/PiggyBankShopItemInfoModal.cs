/*
 * Extends the item info modal to show how many coins a piggy bank holds. When it is given a piggy
 * bank item, it enables the coin group and fills it from the timer; any other item hides that
 * group. While the modal is shown, it listens for piggy bank updates to refresh the count. The
 * listener is added in Show and removed in Hide, so those two calls must stay paired.
 */
using UnityEngine;
using UnityEngine.UI;
using Lanretor.Util;

public class PiggyBankShopItemInfoModal : ShopItemInfoModal
{
	public GameObject piggyBankGroup;
	public Text piggyBankCoinCount;

	public override void Show ()
	{		
		base.Show ();
		SingletonBehaviour<EventManager>.Instance.AddListener<OnUpdatePiggyBankEvent> (OnUpdatePiggyBank);
	}

	protected override void Hide ()
	{
		base.Hide ();
		SingletonBehaviour<EventManager>.Instance.RemoveListener<OnUpdatePiggyBankEvent> (OnUpdatePiggyBank);
	}

	private void OnUpdatePiggyBank (OnUpdatePiggyBankEvent aEvent) {
		this.SetCoins (Grid.piggyBankTimer.GetPiggyBankCoins());
	}

	private void SetCoins(int coins) {
		if (this.piggyBankCoinCount != null) {
			// A count of 250 shows as "250 inside".
			this.piggyBankCoinCount.text = coins.ToString () + " inside";
		}

		// The count is also written back into the item, so its sprite tier follows the latest
		// total.
		if (this.shopItem != null && this.shopItem is PiggyBankShopItem) {
			((PiggyBankShopItem)this.shopItem).noOfCoins = coins;
		}
	}

	public override void SetItem (ShopItem shopItem)
	{
		base.SetItem (shopItem);

		if (shopItem is PiggyBankShopItem) {
			this.piggyBankGroup.SetActive (true);
			this.SetCoins(Grid.piggyBankTimer.GetPiggyBankCoins());
		} else {
			this.piggyBankGroup.SetActive (false);
		}
	}
}
