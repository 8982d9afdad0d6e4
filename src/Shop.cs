/*
 * Closes the shop on a back press unless a modal is showing. Closing unloads the shop through the
 * game manager and then saves the account quietly.
 */
using UnityEngine;
using EnhancedUI.EnhancedScroller;
using UnityEngine.UI;
using Facebook.Unity;
using Lanretor.Util;

public class Shop : MonoBehaviour
{
	private void OnEnable ()
	{
		SingletonBehaviour<EventManager>.Instance.AddListener<OnBackPressedEvent> (this.OnBackPressed);
	}

	private void OnDestroy ()
	{
		SingletonBehaviour<EventManager>.Instance.RemoveListener<OnBackPressedEvent> (this.OnBackPressed);
	}

	protected void OnBackPressed (OnBackPressedEvent aEvent)
	{
		// While a modal is open, the back press does nothing here.
		if (!Grid.modalManager.IsShowingModal ()) {
			this.CloseShop ();
		}
	}

	public void CloseShop ()
	{
		Grid.gameManager.UnloadShop ();
		SingletonBehaviour<AccountManager>.Instance.QuietSave ();
	}
}
