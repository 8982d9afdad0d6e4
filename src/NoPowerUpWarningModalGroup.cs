/*
 * Handles a missing power-up. SetPowerupType loads the matching shop item into the warning, item
 * info and purchase-failed modals, and Show opens the item info modal. A failed purchase from the
 * info modal opens the purchase-failed modal, which is pushed on show and popped on close without
 * closing the group. The warning modal, by contrast, closes the group when it closes. GoToShop
 * closes the failed and info modals a short time apart and then loads the shop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class NoPowerUpWarningModalGroup : ModalGroup 
{
    public NoPowerupsWarningModal noPowerupsWarningModal;
    public PowerupShopItemInfoModal powerupShopItemInfoModal;
    public PurchasePowerupFailedModal purchasePowerupFailedModal;

    private List<ShopItem> shopItemList;

	// Use this for initialization
	void Start () 
    {
        noPowerupsWarningModal.OnShow += OnNoPowerupsWarningModalShow;
        noPowerupsWarningModal.OnClose += OnNoPowerupsWarningModalClose;

        purchasePowerupFailedModal.OnShow += OnPurchasePowerupFailedModalShow;
        purchasePowerupFailedModal.OnClose += OnPurchasePowerupFailedModalClose;

        powerupShopItemInfoModal.OnPurchasePowerupFailed += OnPurchasePowerupFailed;
	}

    private void OnPurchasePowerupFailedModalShow()
    {
        QueueModal(purchasePowerupFailedModal);
    }

    private void OnPurchasePowerupFailedModalClose()
    {
        // Only pops, without calling Close, so the group stays open after the failure notice is
        // dismissed.
        DequeueModal();
    }

    private void OnNoPowerupsWarningModalShow()
    {
        QueueModal(noPowerupsWarningModal);
    }

    private void OnNoPowerupsWarningModalClose()
    {
        DequeueModal();
        Close();
    }

    private void OnPurchasePowerupFailed()
    {
        purchasePowerupFailedModal.Show();
    }

    public override void Show()
    {
        base.Show();
        powerupShopItemInfoModal.Show();
    }

    public void SetPowerupType(PowerupType powerupType)
    {
        if(noPowerupsWarningModal != null)
        {
            noPowerupsWarningModal.SetPowerup(powerupType);
        }

        shopItemList = Grid.shopManager.shopItemData.powerupList;
        // Takes the first power-up item whose type matches. If none matches, powerupItem is null
        // and the two item modals keep whatever item they had before.
        PowerupShopItem powerupItem = (PowerupShopItem) shopItemList.Find(x => x is PowerupShopItem && ((PowerupShopItem) x).powerupType == powerupType);

        if(powerupShopItemInfoModal != null && powerupItem != null)
        {
            powerupShopItemInfoModal.SetItem(powerupItem);
        }

        if(purchasePowerupFailedModal != null && powerupItem != null)
        {
            purchasePowerupFailedModal.SetPowerupItem(powerupItem);
        }
    }

    public void GoToShop()
    {
        StartCoroutine(GoToShopRoutine());
    }

    private IEnumerator GoToShopRoutine()
    {
        purchasePowerupFailedModal.Close();
        // Waits 0.2 seconds of scaled game time, so the failed modal starts closing before the
        // info modal closes and the shop loads.
        yield return new WaitForSeconds(0.2f);
        powerupShopItemInfoModal.Close();
        Grid.gameManager.LoadShop();
    }
}
