/*
 * Drives the shop end to end through the test engine. Build assembles a game holder with the
 * shop's items, grid and single rows, two bundles, the purchase modal group and the no-power-up
 * group, then registers a `_Shop` scene whose scroller gets two tabs and one prefab per cell view
 * kind. OpenShop waits until store prices arrive and only then loads that scene, so a test that
 * reads cells must call Build first and OpenShop second. Each fact then reads cell views, modal
 * texts, coins, saved power-ups, the keys in `bought` and the player data reloaded from disk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EnhancedUI.EnhancedScroller;
using Lanretor.Data;
using Lanretor.Util;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

namespace PocketArcade.Tests
{
    /// <summary>Issue 6: the shop. The holder gets the shop's items, rows, bundles, data manager and groups; the `_Shop` scene holds
    /// the Shop, its tabs and the scroller with the cell view prefabs.</summary>
    public class ShopTests : EngineTest
    {
        /// <summary>
        /// Also assigned inside the build callback, not only from Build's return value, because
        /// helpers called during the build (Bundle writes to h.rewards) need it before
        /// GameHolder.Build returns.
        /// </summary>
        GameHolder h;
        ShopManager shop;
        ShopScrollerController scroller;
        ShopItemInfoModalGroup group;
        PiggyBankShopItemInfoModal info;
        PurchaseSuccessModal success;
        NoPowerUpWarningModalGroup noPowerup;
        CoinShopItem coins;
        PiggyBankShopItem piggy;
        ShopItem chest, random;
        PowerupShopItem hoop;
        PromoShopItem like, watch;
        ShopBundle starter, giveaway;
        /// <summary>
        /// Gets the key of each OnBuyItemEvent raised once Build has registered its listener; xUnit
        /// makes a new instance per test, so each test starts with an empty list.
        /// </summary>
        readonly List<string> bought = new List<string>();

        /// <summary>
        /// Key, store code and name all take the same string, so a store product with that code
        /// prices the item and the sprite name equals the key, which the grid cell and failed-modal
        /// asserts read back; quantity starts at 1 and cost type defaults to Hard.
        /// </summary>
        static T Item<T>(string key, ItemType type, CostType costType = CostType.Hard) where T : ShopItem
        {
            T i = ScriptableObject.CreateInstance<T>();
            i.key = i.itemStoreCode = i.itemName = key;
            i.itemType = type; i.costType = costType; i.qty = 1;
            i.itemSprite = new Sprite { name = key };
            return i;
        }

        /// <summary>
        /// Creates a row asset of the given type and runs the caller's setup on it to fill the
        /// type-specific fields before returning it.
        /// </summary>
        static T Row<T>(ShopRowType type, Action<T> setup) where T : ShopRow { T r = ScriptableObject.CreateInstance<T>(); r.rowType = type; setup(r); return r; }

        static Text Txt(Component c) { return GameHolder.Child<Text>(c.gameObject); }
        static Image Img(Component c) { return GameHolder.Child<Image>(c.gameObject); }
        /// <summary>
        /// The engine prefab is named after the component type; its callback adds a RectTransform,
        /// then the component, then runs the caller's setup, and the method returns the component
        /// captured there.
        /// </summary>
        static T Prefab<T>(Action<T> setup) where T : Component
        {
            T c = null;
            Engine.Prefab(typeof(T).Name, go => { go.AddComponent<RectTransform>(); c = go.AddComponent<T>(); setup(c); });
            return c;
        }
        /// <summary>
        /// GetField returns null for a wrong name, so a misspelt field fails here with a
        /// NullReferenceException instead of being skipped.
        /// </summary>
        static void Set(object o, string field, object value) { o.GetType().GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(o, value); }

        /// <summary>
        /// With isPiggy the cell also carries a PiggyBankShopItemCell that points at the same
        /// ShopItemCell and has a coin total text; the piggy-bank test finds it with
        /// GetComponentInChildren.
        /// </summary>
        static GameObject GridCell(bool isPiggy)
        {
            return Prefab<ShopItemCell>(c =>
            {
                c.itemSprite = Img(c);
                c.nameText = Txt(c); c.amountText = Txt(c); c.priceText = Txt(c);
                if (isPiggy) { var p = c.gameObject.AddComponent<PiggyBankShopItemCell>(); p.shopItemCell = c; p.piggyBankTotalCoins = Txt(c); }
            }).gameObject;
        }

        /// <summary>
        /// Fills the fields the single-row cell views share; PromoCellView uses it as its whole
        /// setup and PowerupCellView calls it first.
        /// </summary>
        static void Single(ShopSingleItemCellView c)
        {
            c.itemSprite = Img(c);
            c.itemName = Txt(c); c.itemQty = Txt(c); c.itemPrice = Txt(c);
        }

        /// <summary>
        /// Icon cell for a bundle's power-ups; its quantity and icon fields are non-public, so Set
        /// writes them.
        /// </summary>
        static ItemCell PowerupIcon() { return Prefab<ItemCell>(c => { Set(c, "_quantity", Txt(c)); Set(c, "_icon", Img(c)); }); }

        /// <summary>
        /// The small coin item goes on the left and three Big Hoops on the right, and a bundle
        /// reward is registered under the same key, which is why the paid-bundle test expects 100
        /// coins and 3 power-ups. It reads coins, hoop and h, so it only works inside Build after
        /// those are set.
        /// </summary>
        BundleShopItem Bundle(string key, BundleType type)
        {
            var b = Item<BundleShopItem>(key, ItemType.Bundle);
            b.itemId = key; b.bundleType = type; b.leftItem = coins;
            b.rightItems = new List<BundleShopItem.BundlePowerupItem> { new BundleShopItem.BundlePowerupItem { item = hoop, quantity = 3 } };
            h.rewards.bundleRewardList.Add((BundleRewardData)GameHolder.Reward<BundleRewardData>(key, r => r.bundle = b));
            return b;
        }

        /// <summary>
        /// Header plus special promo row for one bundle; the one-a-day test expects the starter
        /// (priority 0) to be offered first and the giveaway (priority 1) after it.
        /// </summary>
        ShopBundle ShopBundle(string key, BundleType type, int priority)
        {
            return new ShopBundle
            {
                bundleHeader = Row<HeaderShopRow>(ShopRowType.Header, r => r.headerName = "Special Bundle"),
                bundleShopItem = Row<SpecialPromoRow>(ShopRowType.ItemBundle, r => r.item = Bundle(key, type)),
                priority = priority
            };
        }

        void Build()
        {
            h = GameHolder.Build(g =>
            {
                h = g;
                g.go.AddComponent<PAUtils>();
                shop = g.Get<ShopManager>();
                coins = Item<CoinShopItem>("coins_small", ItemType.Coin);
                coins.noOfCoins = 100; coins.localizationKey = "shop_coins_handful";
                piggy = Item<PiggyBankShopItem>("coins_piggybank1", ItemType.Coin);
                piggy.piggyBankSprites = new[] { new Sprite { name = "piggy0" }, new Sprite { name = "piggy1" }, new Sprite { name = "piggy2" } };
                chest = Item<ShopItem>("chest_small", ItemType.Chest);
                random = Item<RandomCoinShopItem>("coins_random", ItemType.Chest); // its reward key draws the coins in the reward's range
                hoop = Item<PowerupShopItem>("HH_BigHoop", ItemType.Powerup, CostType.Soft);
                hoop.cost = 10; hoop.powerupType = PowerupType.HH_BigHoop; hoop.gameType = GameType.HoopHero; hoop.localizationKey = "hh_powerup_big_hoop";
                like = Item<PromoShopItem>("promo_like", ItemType.Promo, CostType.Soft);
                like.promoType = PromoType.FacebookLikeLanretor; like.amount = 100; like.url = "https://facebook.com/lanretor";
                watch = Item<PromoShopItem>("promo_ad", ItemType.Promo, CostType.Soft);
                watch.promoType = PromoType.WatchAd; watch.amount = 20;
                // Must come after coins and hoop are created, because Bundle puts both into each
                // bundle.
                starter = ShopBundle("bundle_starter", BundleType.Starter, 0);
                giveaway = ShopBundle("bundle_giveaway", BundleType.Giveaway, 1);
                shop.shopBundles.AddRange(new[] { starter, giveaway });
                // All items, bundle items included, go into the shared item list; the paid-item
                // theory finds its item here by key.
                shop.shopItemData.shopItemList.AddRange(new ShopItem[] { coins, piggy, chest, random, hoop, like, watch, starter.bundleShopItem.item, giveaway.bundleShopItem.item });
                // Big Hoop is the only power-up item, and it is the one the no-power-up tests
                // expect to be offered for HH_BigHoop.
                shop.shopItemData.powerupList = new List<ShopItem> { hoop };
                // The data manager gets the same item data object, not a new one.
                g.go.AddComponent<ShopDataManager>().shopItemData = shop.shopItemData;

                ShopRow GridRow(GridRowType type, params ShopItem[] items) { return Row<GridShopRow>(ShopRowType.ItemGrid, r => { r.gridRowType = type; r.items = items.ToList(); }); }
                ShopRow One(SingleRowType type, ShopItem item) { return Row<SingleShopRow>(ShopRowType.ItemSingle, r => { r.singleRowType = type; r.item = item; }); }
                // First group of tab 0: a header localized as Coins, a SingleLeft grid holding
                // only the piggy bank, then a grid (type given by its numeric value) with coins,
                // random coins and chest in that order, the order the browse test checks.
                shop.shopData.tabs[0].groups.Add(new ShopGroup { headerRow = Row<HeaderShopRow>(ShopRowType.Header, r => r.localizationKey = "shop_header_coins"), rows = new List<ShopRow> { GridRow(GridRowType.SingleLeft, piggy), GridRow((GridRowType)1, coins, random, chest) } });
                // Second group has no header: one power-up row and two promo rows, one of which is
                // hidden once the like reward is claimed.
                shop.shopData.tabs[0].groups.Add(new ShopGroup { rows = new List<ShopRow> { One(SingleRowType.Powerup, hoop), One(SingleRowType.Promo, like), One(SingleRowType.Promo, watch) } });
                // Tab 1 holds only a Big Hoop row, which is all the browse test expects after
                // SelectTab(1).
                shop.shopData.tabs.Add(new ShopTab { groups = new List<ShopGroup> { new ShopGroup { rows = new List<ShopRow> { One(SingleRowType.Powerup, hoop) } } } });

                group = g.Group<ShopItemInfoModalGroup>(ModalGroupType.PurchaseShopItem);
                // The info modal is the piggy-bank kind, so it has the piggy group and coin count
                // that only the piggy item turns on.
                group.shopItemInfoModal = info = GameHolder.Modal<PiggyBankShopItemInfoModal>(group);
                info.itemName = Txt(info); info.itemDescription = Txt(info); info.itemCost = Txt(info);
                info.itemSprite = Img(info);
                info.piggyBankGroup = new GameObject("PiggyGroup");
                info.piggyBankCoinCount = Txt(info);
                success = group.purchaseSuccessModal = GameHolder.Modal<PurchaseSuccessModal>(group);
                success.rewardName = Txt(success); success.rewardAmount = Txt(success);
                success.itemSprite = Img(success); success.itemDescription = Txt(success);
                success.particleRewarderOrigin = success.transform;
                group.purchaseFailedModal = GameHolder.Modal<PurchaseFailedModal>(group);

                // The warning group's own info modal needs its texts and panels set here; the
                // game-name panel starts inactive, and test 9 expects it active once a power-up
                // type is set.
                noPowerup = g.NoPowerupWarning(20);
                var pinfo = noPowerup.powerupShopItemInfoModal;
                pinfo.itemName = Txt(pinfo); pinfo.itemDescription = Txt(pinfo); pinfo.itemCost = Txt(pinfo); pinfo.itemQty = Txt(pinfo);
                pinfo.gameNamePanel = new GameObject("GamePanel"); pinfo.gameNamePanel.SetActive(false);
                pinfo.gameName = Txt(pinfo);
                pinfo.particleRewarderOrigin = pinfo.transform;
            });
            // Registered after the build, so only purchases made during the test itself are
            // recorded.
            EventManager.Instance.AddListener<OnBuyItemEvent>(e => bought.Add(e.ItemKey));

            // The builder runs each time `_Shop` loads, so scroller points to the latest copy; the
            // first test reopens the shop and closes that new copy.
            Engine.RegisterScene("_Shop", () =>
            {
                var root = new GameObject("Shop");
                root.AddComponent<Shop>();
                scroller = GameHolder.Child<ShopScrollerController>(root);
                scroller.myScroller = scroller.gameObject.AddComponent<EnhancedScroller>();
                // Two tabs, one per ShopTab in the shop data.
                scroller.tabs = Enumerable.Range(0, 2).Select(i =>
                {
                    var tab = GameHolder.Child<ShopGroupTab>(root, "Tab" + i);
                    tab.title = Txt(tab);
                    tab.selectedGameObject = new GameObject("Selected"); tab.normalGameObject = new GameObject("Normal");
                    return tab;
                }).ToArray();
                scroller.shopHeaderCellViewPrefab = Prefab<ShopHeaderCellView>(c => c.headerText = Txt(c));
                scroller.specialPromoHeaderPrefab = Prefab<SpecialPromoHeaderCellView>(c => c.headerText = Txt(c));
                // Coin and chest items share one cell prefab; only the piggy bank uses the variant
                // with the coin total.
                scroller.shopHorizontalGridCellViewPrefab = Prefab<ShopHorizontalGridCellView>(c => { c.coinItemCellPrefab = c.chestItemCellPrefab = GridCell(false); c.piggyBankPrefab = GridCell(true); });
                scroller.shopPowerupCellViewPrefab = Prefab<PowerupCellView>(c => { Single(c); c.powrupQtyGrp = new GameObject("QtyGroup"); c.powrupQtyGrp.transform.SetParent(c.transform); c.powerupQty = Txt(c); });
                scroller.shopPromoCellViewPrefab = Prefab<PromoCellView>(Single);
                scroller.specialPromoCellViewPrefab = Prefab<SpecialPromoCellView>(c =>
                {
                    c.itemCellPrefab = PowerupIcon(); c.randomItemCellPrefab = PowerupIcon();
                    c.itemDescription1Text = Txt(c); c.itemDescription2Text = Txt(c); c.coinAmout = Txt(c);
                    c.coinIcon = Img(c); c.powerupContainer = new GameObject("Powerups").transform;
                    c.powerupContainer.SetParent(c.transform);
                    c.buttonCostText = Txt(c); c.promoTimer = Txt(c); c.promoLabel = Txt(c);
                    // The localizer is put on the promo label's object and pointed at that same
                    // label.
                    c.localizer = c.promoLabel.gameObject.AddComponent<Localizer>(); c.localizer.text = c.promoLabel;
                });
            });
        }

        /// <summary>
        /// Fails the test unless the coin item gets a price above 0 within 2 s, then loads the shop
        /// and steps 3 frames so the scroller can fill its cells.
        /// </summary>
        void OpenShop()
        {
            Assert.True(Engine.RunUntil(() => coins.cost > 0, 2f)); // prices from the store
            h.Get<GameManager>().LoadShop();
            Engine.Step(3);
        }

        /// <summary>
        /// Only the active cell views, in scroller order, of the asked type.
        /// </summary>
        T[] Cells<T>() where T : Component { return scroller.myScroller.ActiveCellViews.OfType<T>().ToArray(); }
        static bool Shown(BaseModal m) { return GameHolder.Shown(m); }
        int Coins { get { return h.Get<CoinManager>().Coins; } }
        /// <summary>
        /// Sums the saved count of every power-up type, so all kinds are counted together.
        /// </summary>
        int Powerups { get { return Enum.GetValues(typeof(PowerupType)).Cast<PowerupType>().Sum(p => h.Save.GetPowerUp(p)); } }
        /// <summary>
        /// Loads slot 0 back from the data manager, which shows what was saved rather than the live
        /// save.
        /// </summary>
        PlayerData OnDisk { get { return (PlayerData)DataManager.Instance.Load(0); } }

        // Job 1
        [Fact]
        public void TheShop_LoadsAdditively_AndTheBackKeyOrCloseShopUnloadsIt_WithAQuietSave()
        {
            Build();
            var game = h.Get<GameManager>();
            int unloaded = 0;
            game.OnUnloadShop += () => unloaded++;
            OpenShop();
            Assert.True(game.IsShopLoaded && GameObject.Find("Shop") != null);
            // Changed only in memory, so reading 7 from disk afterwards proves the unload saved
            // it.
            h.Save.PiggyBankCoins = 7;
            shop.ShowItem(hoop);
            GameHolder.Back(); // the press that closes the info modal leaves the shop
            Assert.True(!Shown(info) && game.IsShopLoaded && unloaded == 0);
            GameHolder.Back();
            Assert.True(!game.IsShopLoaded && GameObject.Find("Shop") == null && unloaded == 1);
            // The quiet save on unload wrote the in-memory value.
            Assert.Equal(7, OnDisk.PiggyBankCoins);

            OpenShop();
            h.Save.PiggyBankCoins = 8;
            // Second route out: the Shop component's own close, found again because the scene was
            // rebuilt.
            UnityEngine.Object.FindObjectOfType<Shop>().CloseShop();
            Engine.Step();
            Assert.Equal((false, 2, 8), (game.IsShopLoaded, unloaded, OnDisk.PiggyBankCoins));
        }

        // Job 2
        [Fact]
        public void Browsing_ShowsATabsRows_WithTheirCellViews_LocalizedNames_StorePrices_SavedCounts_AndNoClaimedPromo()
        {
            Build();
            // The page-like reward is claimed, so its promo row is left out and one PromoCellView
            // remains.
            h.Save.SetGameReward(RewardType.FB_Lanretor, RewardState.Claimed);
            h.Get<PowerupManager>().AddPowerup(PowerupType.HH_BigHoop, 4);
            OpenShop();
            var views = scroller.myScroller.ActiveCellViews;
            // The bundle header and cell come first because the daily bundle sits at the head of
            // tab 0 after Build.
            Assert.Equal(new[] { "SpecialPromoHeaderCellView", "SpecialPromoCellView", "ShopHeaderCellView", "ShopHorizontalGridCellView", "ShopHorizontalGridCellView", "PowerupCellView", "PromoCellView" },
                views.Select(v => v.GetType().Name));
            // One height per cell kind, in the same order as the views above.
            Assert.Equal(new[] { 140f, 640f, 140f, 400f, 400f, 120f, 120f }, scroller.myScroller.CellSizes);
            Assert.Equal("Coins", Cells<ShopHeaderCellView>()[0].headerText.text);

            var grids = Cells<ShopHorizontalGridCellView>();
            Assert.Equal(new[] { true, false }, grids.Select(g => g.GetComponentInChildren<PiggyBankShopItemCell>() != null)); // the SingleLeft row's coins
            var items = grids[1].GetComponentsInChildren<ShopItemCell>();
            Assert.Equal(new ShopItem[] { coins, random, chest }, items.Select(c => c.Item));
            // Name from the localization key, price from the store string, sprite from the key,
            // amount from noOfCoins.
            Assert.Equal(("Handful of Coins", "$0.99", "coins_small", "100"), (items[0].nameText.text, items[0].priceText.text, items[0].itemSprite.sprite.name, items[0].amountText.text));

            var powerup = Cells<PowerupCellView>()[0];
            Assert.Equal(("Big Hoop", "10", "4"), (powerup.itemName.text, powerup.itemPrice.text, powerup.powerupQty.text));
            // The count text follows a later AddPowerup without reopening the shop: 4 + 1 = 5.
            h.Get<PowerupManager>().AddPowerup(PowerupType.HH_BigHoop, 1);
            Assert.Equal("5", powerup.powerupQty.text);
            Assert.Equal("20", Cells<PromoCellView>().Single().itemPrice.text); // the claimed like promo is left out

            scroller.SelectTab(1);
            Assert.True(scroller.tabs[1].selectedGameObject.activeSelf && !scroller.tabs[0].selectedGameObject.activeSelf);
            Assert.Equal(new[] { "PowerupCellView" }, scroller.myScroller.ActiveCellViews.Select(v => v.GetType().Name));
        }

        // Job 3
        [Fact]
        public void Prices_ComeFromTheStoresProductOfTheSameCode_AndACentReadsAsDashes()
        {
            Build();
            Engine.RunUntil(() => coins.cost > 0, 2f);
            // The product of the item's own store code sets both the float cost and the display
            // string.
            Assert.Equal((0.99f, "$0.99"), (coins.cost, coins.localizedPriceString));
            Assert.Equal((2.99f, "$2.99"), (starter.bundleShopItem.item.cost, starter.bundleShopItem.item.localizedPriceString));
            // The giveaway's product costs a cent, and that price is shown as dashes.
            Assert.Equal("---", giveaway.bundleShopItem.item.localizedPriceString);
            Assert.Equal((10f, null), (hoop.cost, hoop.localizedPriceString)); // no product
        }

        // Job 4
        [Fact]
        public void BuyingAPowerupForCoins_TakesCostTimesQuantity_AwardsIt_AndWithoutTheCoinsShowsThePurchaseFailedModal()
        {
            Build();
            var pinfo = noPowerup.powerupShopItemInfoModal;
            noPowerup.SetPowerupType(PowerupType.HH_BigHoop);
            // Subtracting at 1 leaves 1, so two adds give x3 costing 3 × 10 = 30.
            pinfo.SubtractQty();
            pinfo.AddQty(); pinfo.AddQty();
            Assert.Equal(("x3", "30"), (pinfo.itemQty.text, pinfo.itemCost.text));
            // 25 coins fall short of 30, so both CanBuyItem and BuyItem refuse.
            h.Get<CoinManager>().AddCoin(25);
            int failed = 0;
            pinfo.OnPurchasePowerupFailed += () => failed++;
            Assert.False(h.Get<ShopManager>().CanBuyItem(hoop, 3));
            pinfo.BuyItem();
            Assert.True(failed == 1 && Shown(noPowerup.purchasePowerupFailedModal));
            Assert.Equal((25, 0), (Coins, Powerups));

            // Back to x2: 20 of the 25 coins are spent, leaving 5, and 2 Big Hoops are saved.
            pinfo.SubtractQty();
            pinfo.BuyItem();
            Assert.Equal((5, 2), (Coins, h.Save.GetPowerUp(PowerupType.HH_BigHoop)));
            // Only the successful buy is logged; the refused one adds no event.
            Assert.Equal(new[] { "event_purchase_powerup" }, Analytics.Events.Select(e => e.name));

            // the shop's own info modal buys its quantity (1) for the item's cost
            shop.ShowItem(hoop);
            Assert.True(Shown(info) && !info.piggyBankGroup.activeSelf);
            // 5 coins against a cost of 10: nothing changes.
            info.BuyItem();
            Assert.Equal((5, 2), (Coins, Powerups));
            h.Get<CoinManager>().AddCoin(5);
            // 10 coins buy one: 0 left and 3 Big Hoops.
            info.BuyItem();
            Assert.Equal((0, 3), (Coins, Powerups));
            hoop.qty = 3; // the coins are checked for all three
            h.Get<CoinManager>().AddCoin(20);
            // 20 coins against 3 × 10 = 30 are refused, with no partial buy.
            info.BuyItem();
            Assert.Equal((20, 3), (Coins, Powerups));
            h.Get<CoinManager>().AddCoin(10);
            // 30 coins buy all three: 0 left and 6 power-ups.
            info.BuyItem();
            Assert.Equal((0, 6), (Coins, Powerups));
        }

        // Job 5: the billing stand-in answers unpaid
        [Fact]
        public void BuyingInTheStore_ShowsTheSpinner_AndAnUnpaidPurchaseShowsTheFailure_WithNothingAwarded()
        {
            Build();
            // Waits for store prices so the info modal can show $0.99.
            Engine.RunUntil(() => coins.cost > 0, 2f);
            shop.ShowItem(coins);
            Assert.True(Shown(info));
            Assert.Equal(("coins_small", "$0.99"), (info.itemName.text, info.itemCost.text));
            // The spinner shows while the store purchase is pending and is gone three frames
            // later, when the failure modal is up.
            info.BuyItem();
            Assert.True(h.Get<Spinner>().spinnerCanvas.activeSelf);
            Engine.Step(3);
            Assert.False(h.Get<Spinner>().spinnerCanvas.activeSelf);
            Assert.True(Shown(group.purchaseFailedModal));
            // Unpaid means no coins, no in-app flag and no buy event.
            Assert.Equal((0, false, 0), (Coins, h.Save.HasPurchasedInApp, bought.Count));
            group.purchaseFailedModal.Close();
            // Closing the failure modal leaves the info modal on screen.
            Assert.True(Shown(info) && h.Get<ModalManager>().IsShowingModal());
        }

        // Job 5: a paid bundle
        [Fact]
        public void APaidBundle_IsAwardedAndShownRewardByReward_RecordedAsBought_AndNoBundleIsOfferedToday()
        {
            Build();
            OpenShop();
            // Buying from the special promo cell opens the info modal with the bundle's store
            // price.
            Cells<SpecialPromoCellView>().Single().BuyItem();
            Assert.Equal("$2.99", info.itemCost.text);
            // The next payment for this code is answered as paid, so the purchase completes.
            UnityPurchasing.ApproveNextPayment("bundle_starter");
            info.BuyItem();
            Assert.True(Engine.RunUntil(() => h.Save.HasPurchasedInApp, 3f));
            // 100 coins from the left item and 3 Big Hoops from the right.
            Assert.Equal((100, 3), (Coins, Powerups));
            Assert.Equal(new[] { "bundle_starter" }, bought);
            Assert.Equal("bundle_starter", h.Save.PurchasedBundleItems.Single().bundleItem.itemId);
            Assert.Contains(Analytics.Events, e => e.name == "event_purchase_inapp" && (string)e.data["name"] == "bundle_starter");
            Assert.True(OnDisk.HasPurchasedInApp);
            // After the buy the shown list reloads, and no bundle is offered in its place.
            Assert.Empty(Cells<SpecialPromoCellView>()); // the shown list reloaded with no bundle
            // The bundle group's header row is cleared as well.
            Assert.Null(shop.shopData.tabs[0].groups[0].headerRow);

            success.Close(); // a close shows the same reward again
            Engine.Step();
            Assert.Equal("coinsx100", success.rewardName.text + success.rewardAmount.text);
            var shownRewards = new List<string>();
            // At most five confirms, each followed by 1.1 s, recording the reward text shown each
            // time until the success modal stays closed.
            for (int i = 0; i < 5 && Shown(success); i++)
            {
                shownRewards.Add(success.rewardName.text + success.rewardAmount.text);
                success.Confirm();
                Engine.Run(1.1f);
            }
            Assert.Equal("coinsx100", shownRewards[0]); // then each power-up drawn, once
            // The last character of each later text is read as a digit, and these must add up to
            // the 3 power-ups in the bundle.
            Assert.Equal(3, shownRewards.Skip(1).Sum(r => r.Last() - '0'));
            Assert.Equal(shownRewards.Count, shownRewards.Distinct().Count());
            Assert.False(Shown(success) || Shown(info) || h.Get<ModalManager>().IsShowingModal());
            Assert.Equal((100, 3), (Coins, Powerups));
        }

        // Job 5: the rewards of each kind of key
        [Theory]
        [InlineData("coins_small", 100, 100, 0)]
        [InlineData("coins_random", 5, 9, 0)]
        [InlineData("chest_small", 50, 50, 2)]
        public void APaidItem_AwardsTheRewardsOfItsKey(string key, int minCoins, int maxCoins, int powerups)
        {
            Build();
            Engine.RunUntil(() => coins.cost > 0, 2f);
            // Approves this key's payment so the theory covers only the reward side.
            UnityPurchasing.ApproveNextPayment(key);
            shop.BuyItem(shop.shopItemData.shopItemList.Find(i => i.key == key), 1);
            Assert.True(Engine.RunUntil(() => h.Save.HasPurchasedInApp, 3f));
            // coins_small gives exactly 100, coins_random lands between 5 and 9, and the chest
            // gives 50 coins and 2 power-ups.
            Assert.InRange(Coins, minCoins, maxCoins);
            Assert.Equal(powerups, Powerups);
        }

        // Job 6
        [Fact]
        public void Bundles_OneADay_TheSameAgainToday_NoneTheNextDay_TheNextByPriorityAfterTwo_AndNeverABoughtOne()
        {
            Build();
            // After Build, the bundle chosen for today already sits at groups[0] of tab 0.
            var first = shop.shopData.tabs[0].groups[0];
            Assert.Equal((starter.bundleHeader, (ShopRow)starter.bundleShopItem), (first.headerRow, first.rows.Single()));
            // The choice is recorded with today's date.
            Assert.Equal(("bundle_starter", DateTime.Now.Date), (h.Save.LastBundleShown.itemId, h.Save.LastBundleShown.dateShown.Date));
            // Backdates the last shown bundle and raises the sync-init event again, which reruns
            // the daily choice.
            void Sync(int daysAgo)
            {
                h.Save.LastBundleShown.dateShown = DateTime.Now.AddDays(-daysAgo);
                EventManager.Instance.TriggerEvent(new OnSyncManagerInitEvent());
            }
            Sync(0);
            Assert.Equal((ShopRow)starter.bundleShopItem, first.rows.Single());
            // One day later no bundle is offered: no header and no rows.
            Sync(1);
            Assert.True(first.headerRow == null && first.rows.Count == 0);
            // Two days later the next bundle by priority is offered and recorded.
            Sync(2);
            Assert.Equal((ShopRow)giveaway.bundleShopItem, first.rows.Single());
            Assert.Equal("bundle_giveaway", h.Save.LastBundleShown.itemId);

            // A bought starter is not offered again, even when bought five days ago; the giveaway
            // stays.
            h.Save.AddPurchasedBundleItem(new PurchasedBundleItem { bundleItem = new BundleItem { itemId = "bundle_starter" }, purchaseDate = DateTime.Now.AddDays(-5) });
            Sync(2);
            Assert.Equal((ShopRow)giveaway.bundleShopItem, first.rows.Single());
        }

        // Job 7
        [Fact]
        public void ThePiggyBank_ShowsItsCoinsAndSprite_FollowsItsUpdates_AndBuyingItEmptiesIt()
        {
            Build();
            // The test expects 400 coins to show the middle of the three sprites.
            h.Save.PiggyBankCoins = 400;
            OpenShop();
            var cell = Cells<ShopHorizontalGridCellView>()[0].GetComponentInChildren<PiggyBankShopItemCell>();
            Assert.Equal(("400", "piggy1"), (cell.piggyBankTotalCoins.text, cell.shopItemCell.itemSprite.sprite.name));
            cell.shopItemCell.SelectShopItem();
            Assert.True(Shown(info) && info.piggyBankGroup.activeSelf);
            Assert.Equal("400 inside", info.piggyBankCoinCount.text);

            var timer = h.Get<PiggyBankTimer>();
            // One drop of 700 after 0.5 s gives 400 + 700 = 1100, exactly the cap; dropTime is
            // then raised so no second drop lands.
            timer.dropTime = 0.5f; timer.coinsPerDrop = 700; timer.maxCoins = 1100;
            Engine.Run(0.5f);
            timer.dropTime = 1000f;
            // The open modal and the grid cell both follow the update, and the sprite moves to the
            // last one.
            Assert.Equal(("1100 inside", "1100", "piggy2"), (info.piggyBankCoinCount.text, cell.piggyBankTotalCoins.text, cell.shopItemCell.itemSprite.sprite.name));

            UnityPurchasing.ApproveNextPayment("coins_piggybank1");
            info.BuyItem();
            Assert.True(Engine.RunUntil(() => h.Save.HasPurchasedInApp, 3f));
            // The piggy's 1100 coins go to the player and the bank is emptied, which resets the
            // cell to the first sprite.
            Assert.Equal((1100, 0), (Coins, h.Save.PiggyBankCoins));
            Assert.Equal(("0", "piggy0"), (cell.piggyBankTotalCoins.text, cell.shopItemCell.itemSprite.sprite.name));
            Assert.Contains(Analytics.Events, e => e.name == "event_purchase_piggybank");
        }

        // Job 8
        [Fact]
        public void Promos_ALikeOpensItsPageAndBeginsTheClaim_AWatchedAdAwardsItsCoins()
        {
            Build();
            OpenShop();
            var promos = Cells<PromoCellView>();
            // A promo's price text shows its reward amount: 100 for the like and 20 for the ad.
            Assert.Equal(new[] { "100", "20" }, promos.Select(p => p.itemPrice.text));
            // Selecting the like opens its page and moves the reward only to BeginClaim, not to
            // Claimed.
            promos[0].SelectShopItem();
            Assert.Equal("https://facebook.com/lanretor", Application.OpenedURLs.Single());
            Assert.Equal(RewardState.BeginClaim, h.Save.GetGameReward(RewardType.FB_Lanretor));
            // A watched ad pays its 20 coins at once.
            promos[1].SelectShopItem();
            Assert.Equal((1, 20), (Advertisement.Shown, Coins));
            Assert.Equal(new[] { "event_player_watch_ad" }, Analytics.Events.Select(e => e.name));
        }

        // Job 9
        [Fact]
        public void NoPowerupWarning_FindsThePowerupsShopItem_AndGoToShopClosesItsModalsAndOpensTheShop()
        {
            Build();
            noPowerup.SetPowerupType(PowerupType.HH_BigHoop);
            var pinfo = noPowerup.powerupShopItemInfoModal;
            Assert.Equal("Big Hoop", noPowerup.noPowerupsWarningModal.powerupName.text);
            // Setting the type fills the warning's info modal from Big Hoop: localized name, game
            // name, description, quantity x1 and cost 10.
            Assert.Equal(("Big Hoop", "Hoop Hero", "Makes the hoop bigger.", "x1", "10"), (pinfo.itemName.text, pinfo.gameName.text, pinfo.itemDescription.text, pinfo.itemQty.text, pinfo.itemCost.text));
            Assert.True(pinfo.gameNamePanel.activeSelf);
            Assert.Equal("HH_BigHoop", noPowerup.purchasePowerupFailedModal.itemSprite.sprite.name);

            h.Get<ModalManager>().ShowModal(ModalGroupType.NoPowerupsWarning);
            Assert.True(Shown(pinfo));
            // With no coins the buy fails and shows the warning group's failure modal.
            pinfo.BuyItem();
            Assert.True(Shown(noPowerup.purchasePowerupFailedModal));
            // The failure modal closes on the next frame and the info modal about 0.3 s later, and
            // the shop scene is loaded.
            noPowerup.GoToShop();
            Engine.Step();
            Assert.False(Shown(noPowerup.purchasePowerupFailedModal));
            Assert.True(Shown(pinfo));
            Engine.Run(0.3f);
            Assert.False(Shown(pinfo));
            Assert.True(h.Get<GameManager>().IsShopLoaded && GameObject.Find("Shop") != null);
        }
    }
}
