/*
 * Runs the shop's featured bundle slot and its purchases. When the sync manager's init event
 * fires, a bundle is chosen from shopBundles using the last-shown bundle and the purchase history
 * in save data, written into the first group of the first tab of shopData, recorded as last shown,
 * and the scroller is reloaded. Soft-cost items are paid in coins and rewarded at once, while
 * hard-cost items go through PurchaseManager, whose completed and failed events return here. A
 * completed in-app purchase awards rewards, records bundle purchases, raises events and analytics,
 * and saves account data.
 */
using Lanretor.Util;
using Lanretor.Monetization;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using System.Linq;
using UnityEngine.Analytics;

public class ShopManager : MonoBehaviour {

    /// <summary>
    /// Stores info on each item in the shop
    /// </summary>
    public ShopItemListData shopItemData;

    /// <summary>
    /// Stores info for each layout for the rows displayed in the shop
    /// </summary>
    public ShopRowData shopData;

    /// <summary>
    /// A list of bundles setup for sale in the shop
    /// </summary>
    public List<ShopBundle> shopBundles;

    /// <summary>
    /// Cached in Start; OnPurchaseCompleted uses it to map a store product id back to its shop
    /// item.
    /// </summary>
    private List<ShopItem> shopItems;
    
    // Use this for initialization
    void Start () {
        shopItems = shopItemData.shopItemList;
        
        SingletonBehaviour<PurchaseManager>.Instance.PurchaseCompleted += OnPurchaseCompleted;
        SingletonBehaviour<PurchaseManager>.Instance.PurchaseFailed += OnPurchaseFailed;
    }

    private void OnEnable()
    {
        // Paired with OnDisable so the init listener is only registered while this component is
        // enabled.
        SingletonBehaviour<EventManager>.Instance.AddListener<OnSyncManagerInitEvent>(OnInitUserData);
    }

    private void OnDisable()
    {
        SingletonBehaviour<EventManager>.Instance.RemoveListener<OnSyncManagerInitEvent>(OnInitUserData);
    }

    private void OnInitUserData(OnSyncManagerInitEvent aEvent)
    {
        InitializeBundle();
    }

    void InitializeBundle()
    {
        BundleItem lastBundleShown = SingletonBehaviour<AccountManager>.Instance.SaveData.LastBundleShown;
        ShopBundle nextBundle = GetNextBundle(lastBundleShown);
        ShowBundle(nextBundle);
        ShopScrollerController sc = UnityEngine.Object.FindObjectOfType<ShopScrollerController>();

        if (sc != null)
            sc.ReloadData();
    }

    ShopBundle GetNextBundle(BundleItem lastBundleShown)
    {
        // With no bundle shown before, the predicate fails for every entry and lastShopBundle
        // stays null.
        ShopBundle lastShopBundle = shopBundles.Find(x => lastBundleShown != null && x.bundleShopItem.item.itemId == lastBundleShown.itemId);
        var purchasedBundles = SingletonBehaviour<AccountManager>.Instance.SaveData.PurchasedBundleItems;

        PurchasedBundleItem lastPurchasedBundle = null;
        if (lastShopBundle != null)
        {
            lastPurchasedBundle = purchasedBundles.Find(x => x.bundleItem.itemId == lastShopBundle.bundleShopItem.item.itemId);
        }

        //If last purchased today, return nothing
        if (lastPurchasedBundle != null)
        {
            // A bundle bought today leaves the slot empty for the rest of the day.
            if (System.DateTime.Now.Date == lastPurchasedBundle.purchaseDate.Date)
            {
                return null;
            }
        }



        // Bought bundles are removed from the configured list itself, so they stay out of every
        // later choice on this instance.
        shopBundles.RemoveAll(x => purchasedBundles.Exists(y => y.bundleItem.itemId == x.bundleShopItem.item.itemId));
        if (shopBundles.Count < 1)
            return null;

        int lastPriority = -1;
        if (lastShopBundle != null)
        {
            lastPriority = lastShopBundle.priority;
        }

        int maxPriority = shopBundles.Max(x => x.priority);
        // Steps one past the last priority, wrapping to 0 after the highest; the next line then
        // takes the smallest remaining priority at or above it. Example: remaining priorities
        // {0,1,3}, last shown 1: (1+1)%4=2, so priority 3 is chosen; last shown 3: (3+1)%4=0, so
        // priority 0.
        int nextPriority = (lastPriority + 1) % (maxPriority + 1);

        nextPriority = shopBundles.FindAll(x => x.priority >= nextPriority).Min(x => x.priority);
        
        if (lastShopBundle != null)
        {
            if (System.DateTime.Now.Date == lastBundleShown.dateShown.Date)
            {
                //if a bundle was already shown today, just keep the last one shown
                return lastShopBundle;
            }
            else
            {
                //Get the day(s) difference
                TimeSpan diff = System.DateTime.Now.Subtract(lastBundleShown.dateShown);
                // diff.Days counts whole 24-hour spans, so a bundle shown Monday 20:00 gives
                // Days=1 on Wednesday 10:00 and the slot stays empty; rotation resumes only once
                // 48 hours have passed since the last showing.
                if (diff.Days >= 2)
                {
                    return shopBundles.Find(x => x.priority == nextPriority);
                }
            }
        }
        else
        {
            return shopBundles.Find(x => x.priority == nextPriority);
        }

        return null;
    }

    void ShowBundle(ShopBundle shopBundle)
    {
        // Cleared first so a null bundle leaves the slot empty.
        shopData.tabs[0].groups[0].headerRow = null;
        shopData.tabs[0].groups[0].rows.Clear();

        if (shopBundle != null)
        {
            shopData.tabs[0].groups[0].headerRow = shopBundle.bundleHeader;
            shopData.tabs[0].groups[0].rows.Add(shopBundle.bundleShopItem);

            //Save date as last shown
            BundleItem bundleItem = new BundleItem();
            bundleItem.itemId = shopBundle.bundleShopItem.item.itemId;
            // This runs whenever a bundle is shown, including when today's bundle is kept, so
            // dateShown moves to the latest showing and the two-day wait counts from there.
            bundleItem.dateShown = DateTime.Now;
            SingletonBehaviour<AccountManager>.Instance.SaveData.LastBundleShown = bundleItem;
        }
    }
    
    public event Action OnPurchaseComplete
    {
        add
        {
            // Removing before adding means a handler subscribed twice is stored, and invoked, only
            // once.
            _onPurchaseComplete -= value;
            _onPurchaseComplete += value;
        }
        remove
        {
            _onPurchaseComplete -= value;
        }
    }
    private Action _onPurchaseComplete;

    public void BuyItem(ShopItem shopItem, int qty)
    {
        print("Preparing to buy shop item: " + shopItem.itemName);

        switch (shopItem.costType)
        {
            case CostType.Hard:
                BuyInAppItem(shopItem);
                break;

            case CostType.Soft:

                ShopItem.PurchasedShopItem purchasedShopItem = new ShopItem.PurchasedShopItem(shopItem, qty);
                // Coins are deducted for the total of all units before rewards are granted.
                Grid.coinManager.UseCoin((int)purchasedShopItem.GetTotalCost());
                ProceedBuyItem(purchasedShopItem);
                break;
            default:
                Debug.LogWarning("Invalid cost type.");
                break;
        }
    }

    private void BuyInAppItem(ShopItem shopItem)
    {
        // The spinner stays up until PurchaseManager reports success or failure, and both handlers
        // hide it.
        Grid.spinner.Show();
        string itemStoreCode = shopItem.itemStoreCode;

        print("Preparing to buy in-app item: " + itemStoreCode);
        SingletonBehaviour<PurchaseManager>.Instance.Purchase(itemStoreCode);
    }

    private void ProceedBuyItem(ShopItem.PurchasedShopItem purchasedItem)
    {
        RewardData rewardData = BuyInGameItem(purchasedItem);
        ShopItem shopItem = purchasedItem.shopItem;
        // Powerups are awarded with only an analytics event; every other item type shows the
        // success modal with its rewards.
        if (shopItem.itemType == ItemType.Powerup)
        {
            PowerupShopItem powerupShopItem = (PowerupShopItem) shopItem;
            Analytics.CustomEvent("event_purchase_powerup", new Dictionary<string, object>
            {
                { "type", powerupShopItem.powerupType.ToString() },
            });

        }
        else
        {
            ShowSuccessfulPurchase(shopItem, rewardData);
        }

        
    }

    public void OnPurchaseCompleted(PurchaseManager purchaseManager, Product product, ValidationResult result)
    {
        print("ShopManager successfully purchased item with id: " + product.definition.id);
        // The product id is matched against itemStoreCode, the same key ShopDataManager uses for
        // prices.
        ShopItem iapItem = shopItems.Find(x => x.itemStoreCode == product.definition.id);

        Grid.spinner.Hide();

        ShopItem.PurchasedShopItem purchasedShopItem = new ShopItem.PurchasedShopItem(iapItem, 1);
        ProceedBuyItem(purchasedShopItem);

        if (iapItem.itemType == ItemType.Bundle)
        {
            // The bought bundle is recorded as whatever was last shown. InitializeBundle then
            // finds that bundle bought today and GetNextBundle returns null, which empties the
            // slot.
            BundleItem bundleItem = SingletonBehaviour<AccountManager>.Instance.SaveData.LastBundleShown;
            PurchasedBundleItem purchasedBundleItem = new PurchasedBundleItem();
            purchasedBundleItem.bundleItem = bundleItem;
            purchasedBundleItem.purchaseDate = System.DateTime.Now;
            SingletonBehaviour<AccountManager>.Instance.SaveData.AddPurchasedBundleItem(purchasedBundleItem);
            InitializeBundle();
        }


        // Listeners and OnPurchaseComplete handlers are notified after rewards and bundle records
        // are in place.
        SingletonBehaviour<EventManager>.Instance.TriggerEvent(
            new OnBuyItemEvent(iapItem.key));

        if (_onPurchaseComplete != null)
            _onPurchaseComplete();

        Analytics.CustomEvent("event_purchase_inapp", new Dictionary<string, object>
        {
            { "name", iapItem.itemStoreCode },
            { "time_played", SingletonBehaviour<AccountManager>.Instance.SaveData.TotalTimePlayed },
        });
        // Only the item keyed "coins_piggybank1" is cast to PiggyBankShopItem for the extra piggy
        // bank event.
        if (iapItem.key == "coins_piggybank1")
        {
            PiggyBankShopItem piggyBankShopItem = (PiggyBankShopItem)iapItem;
            Analytics.CustomEvent("event_purchase_piggybank", new Dictionary<string, object>
            {
                { "piggybank_coins", piggyBankShopItem.noOfCoins },
            });
        }

        // The in-app flag is set and the account saved as the last step.
        SingletonBehaviour<AccountManager>.Instance.SaveData.HasPurchasedInApp = true;
        SingletonBehaviour<AccountManager>.Instance.Save();
        
    }

    public void OnPurchaseFailed(PurchaseManager purchaseManager, Product product, PurchaseFailureReason reason)
    {
        // Product can be null here, so it is only logged when present; the spinner and failure
        // modal are handled either way.
        if (product != null)
        {
            print("ShopManager failed to purchase item with id: " + product.definition.id + ". Reason: " + reason);
        }

        Grid.spinner.Hide();
        ShowFailedPurchase();
    }

    private RewardData BuyInGameItem(ShopItem.PurchasedShopItem purchasedItem)
    {
        RewardData rewardData = Grid.rewardsManager.GetRewardDataForShopItem(purchasedItem);
        
        // Captures the coin balance before rewards are awarded; for soft-cost items the cost has
        // already been deducted.
        rewardData.startingCoins = Grid.coinManager.Coins;
        Grid.rewardsManager.AwardRewards(rewardData);
        return rewardData;
    }

    public bool CanBuyItem(ShopItem item, int qty = 1)
    {
        if (item == null)
        {
            Debug.LogError("Item is null. Check ShopManager.");
            return false;
        }

        switch (item.costType)
        {
            case CostType.Soft:
                // Example: cost 50 with qty 3 needs at least 150 coins.
                return Grid.coinManager.Coins >= (item.cost * qty);
            default:
                return true;  //always return true for in-app
        }
    }

    #region ITEM MODAL

    public void ShowItem(ShopItem shopItem)
    {
        // Promo items go straight to the rewards manager instead of the purchase modal; other
        // types open the modal.
        if (shopItem.itemType == ItemType.Promo)
        {
            PromoShopItem promoItem = (PromoShopItem)shopItem;
            Grid.rewardsManager.ProcessPromoItem(promoItem);


            if (promoItem.promoType == PromoType.WatchAd)
            {
                Analytics.CustomEvent("event_player_watch_ad", new Dictionary<string, object>
                {
                    { "context", "shop_watch_ad" },
                });
            }
        }
        else
            ShowItemInfo(shopItem);

    }

    void ShowItemInfo(ShopItem shopItem)
    {
        // The purchase modal group is looked up by type and cast, and its item is set before the
        // modal is shown.
        ShopItemInfoModalGroup mod = (ShopItemInfoModalGroup)Grid.modalManager.modalGroupList.Find(
            modal => modal.groupType == ModalGroupType.PurchaseShopItem);
        mod.SetItem(shopItem);
        Grid.modalManager.ShowModal(ModalGroupType.PurchaseShopItem);
        
    }
    
    public void ShowSuccessfulPurchase(ShopItem shopItem, RewardData rewardData)
    {
        ShopItemInfoModalGroup mod = (ShopItemInfoModalGroup)Grid.modalManager.modalGroupList.Find(
            modal => modal.groupType == ModalGroupType.PurchaseShopItem);

        // Reuses the purchase modal group to display the rewards just granted.
        mod.ShowRewards(rewardData);
    }

    public void ShowFailedPurchase()
    {
        ShopItemInfoModalGroup mod = (ShopItemInfoModalGroup)Grid.modalManager.modalGroupList.Find(
            modal => modal.groupType == ModalGroupType.PurchaseShopItem);

        // Failed purchases are reported through the same modal group.
        mod.ShowFailedModal();
    }

    #endregion
}
