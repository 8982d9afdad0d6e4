/*
 * Queues each of its three modals when it shows and dequeues on close; closing the info modal also
 * closes the group. After a purchase, ShowRewards points the reward handler at the success modal
 * and listens for OnFinishRewards, which unsubscribes itself and closes the group.
 */
using UnityEngine;

public class ShopItemInfoModalGroup : ModalGroup
{
    public ShopItemInfoModal shopItemInfoModal;
    public PurchaseSuccessModal purchaseSuccessModal;
    public PurchaseFailedModal purchaseFailedModal;

    /// <summary>
    /// The handlers are added in Start, so a modal shown before Start runs is not queued.
    /// </summary>
    void Start()
    {
        shopItemInfoModal.OnShow += OnShopItemInfoModalShow;
        shopItemInfoModal.OnClose += OnShopItemInfoModalClose;

        purchaseSuccessModal.OnShow += OnPurchaseSuccessModalShow;
        purchaseFailedModal.OnShow += OnPurchaseFailedModalShow;
        purchaseFailedModal.OnClose += OnPurchaseFailedModalClose;
    }

    private void OnShopItemInfoModalShow()
    {
        QueueModal(shopItemInfoModal);
    }

    private void OnShopItemInfoModalClose()
    {
        DequeueModal();
        Close();
    }

    private void OnPurchaseSuccessModalShow()
    {
        QueueModal(purchaseSuccessModal);
    }

    private void OnPurchaseFailedModalShow()
    {
        QueueModal(purchaseFailedModal);
    }

    private void OnPurchaseFailedModalClose()
    {
        DequeueModal();
    }

    private void OnFinishRewards(RewardData rewardData)
    {
        // Unsubscribing first means the next ShowRewards, which subscribes again, doesn't trigger
        // this twice.
        Grid.rewardHandler.OnFinishRewards -= OnFinishRewards;
        DequeueModal();
        Close();
    }

    public void SetItem(ShopItem shopItem)
    {
        shopItemInfoModal.SetItem(shopItem);
        purchaseSuccessModal.SetItem(shopItem);
    }

    public override void Show()
    {
        base.Show();
        shopItemInfoModal.Show();
    }

    // Shows the rewards of a purchase one after another; they were awarded with it
    public void ShowRewards(RewardData rewardData)
    {
        Grid.rewardHandler.SetModal(purchaseSuccessModal);
        Grid.rewardHandler.SetRewards(rewardData, false);
        // Subscribed before ShowRewards: if the rewards finished at once, a handler added
        // afterwards would miss the event.
        Grid.rewardHandler.OnFinishRewards += OnFinishRewards;
        Grid.rewardHandler.ShowRewards();
    }

    public void ShowFailedModal()
    {
        purchaseFailedModal.Show();
    }
}
