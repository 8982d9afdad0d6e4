/*
 * Builds the preload scene's _holder for tests as one GameObject. It carries the event system, the
 * account, reward, coin, power-up, shop, game, sound and modal managers, a reward catalogue and
 * the modals these expect. Build creates it in one Engine.Build and lets a test add its own
 * objects through more. It then points each public static field of the game's Grid type at the
 * matching component on the new holder, and with boot waits for AccountManager to initialize. The
 * static helpers make children, hidden modals and catalogue items. The instance helpers add modal
 * groups listed in the ModalManager and replay every way out of the no-power-up warning.
 */
using System;
using System.Collections.Generic;
using Lanretor.Config;
using Lanretor.Data;
using Lanretor.Monetization;
using Lanretor.Network;
using Lanretor.PlayFab;
using Lanretor.Social;
using Lanretor.Util;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace PocketArcade.Tests
{
    /// <summary>The preload scene's _holder as the game's scenes have it: every component Grid looks up and the Lanretor
    /// managers, with the fields a scene sets. Tests add their own objects in the same build through <c>more</c>.</summary>
    public class GameHolder
    {
        public GameObject go;
        public InitialRewardModal initialModal;
        public RewardModal rewardModal;
        public GameRewardList rewards;
        public T Get<T>() where T : Component { return go.GetComponent<T>(); }
        /// <summary>
        /// Save reads AccountManager's singleton, so it reflects the holder built last.
        /// </summary>
        public PlayerData Save { get { return AccountManager.Instance.SaveData; } }

        /// <summary>
        /// Names the child after the component type unless a name is given, parents it under parent
        /// and returns the added component.
        /// </summary>
        public static T Child<T>(GameObject parent, string name = null) where T : Component
        {
            var child = new GameObject(name ?? typeof(T).Name);
            child.transform.SetParent(parent.transform);
            return child.AddComponent<T>();
        }

        /// <summary>A hidden modal (zero scale) under its group.</summary>
        public static T Modal<T>(Component group) where T : BaseModal
        {
            T modal = Child<T>(group.gameObject);
            // Shown treats only scale one as on screen, so zero scale starts the modal hidden.
            modal.transform.localScale = Vector3.zero;
            return modal;
        }

        public static bool Shown(BaseModal modal) { return modal.transform.localScale == Vector3.one; }

        /// <summary>The no-power-up warning group as a scene has it: its warning is also the power-up's info modal.</summary>
        public NoPowerUpWarningModalGroup NoPowerupWarning(int sortingOrder = 10)
        {
            var group = Group<NoPowerUpWarningModalGroup>(ModalGroupType.NoPowerupsWarning, sortingOrder);
            // One modal object serves both as the warning and as the shop item info modal.
            group.powerupShopItemInfoModal = group.noPowerupsWarningModal = Modal<NoPowerupsWarningModal>(group);
            group.noPowerupsWarningModal.powerupName = Child<Text>(group.noPowerupsWarningModal.gameObject);
            group.purchasePowerupFailedModal = Modal<PurchasePowerupFailedModal>(group);
            group.purchasePowerupFailedModal.itemSprite = Child<Image>(group.purchasePowerupFailedModal.gameObject);
            return group;
        }

        /// <summary>Each way out of the warning that <c>use</c> shows (stock 0, at least 10 coins): its close button, the back key,
        /// buying one, and too few coins then the shop and back. After each, <c>resumed</c> sees the game run and nothing is on screen.</summary>
        public void LeaveTheNoPowerupWarning(NoPowerUpWarningModalGroup group, PowerupType type, Action use, Action resumed)
        {
            bool exited = false;
            // Any exit from the game machine during these steps makes Resumed fail.
            EventManager.Instance.AddListener<OnExitGameMachineEvent>(e => exited = true);
            void Resumed()
            {
                resumed();
                // After each way out, neither warning is shown, the ModalManager shows nothing and
                // the machine was never exited.
                Assert.False(Shown(group.noPowerupsWarningModal) || Shown(group.purchasePowerupFailedModal) || Get<ModalManager>().IsShowingModal() || exited);
            }
            use(); group.noPowerupsWarningModal.Close(); Resumed();
            use(); Back(); Resumed();
            // A power-up costs 5 coins, so buying one leaves coins - 5 and a stock of 1, e.g. 20
            // coins leave 15.
            int coins = Get<CoinManager>().Coins;
            use(); group.noPowerupsWarningModal.BuyItem(); Resumed();
            Assert.Equal((1, coins - 5), (Get<PowerupManager>().GetCount(type), Get<CoinManager>().Coins));
            // Stock back to 0, and UseCoin(coins - 5) empties the balance of coins - 5, so the
            // next buy has too few coins and the shop route is taken.
            Get<PowerupManager>().SetPowerup(type, 0);
            Get<CoinManager>().UseCoin(coins - 5);
            use(); group.noPowerupsWarningModal.BuyItem(); group.GoToShop();
            // 0.3 s lets the shop scene load; unloading it must then resume the game.
            Engine.Run(0.3f);
            Assert.True(Get<GameManager>().IsShopLoaded);
            Get<GameManager>().UnloadShop(); Resumed();
        }

        /// <summary>A power-up sold for 5 coins a piece, as the shop's item list holds it.</summary>
        public static PowerupShopItem PowerupItem(PowerupType type)
        {
            // Key and display name are both the enum name; one piece for 5 soft coins, which the
            // coin arithmetic in LeaveTheNoPowerupWarning relies on.
            PowerupShopItem item = ScriptableObject.CreateInstance<PowerupShopItem>();
            item.key = item.itemName = type.ToString(); item.powerupType = type;
            item.itemType = ItemType.Powerup; item.costType = CostType.Soft; item.cost = 5; item.qty = 1;
            return item;
        }

        /// <summary>One press of the back key, then its release.</summary>
        public static void Back() { Input.SetKey(KeyCode.Escape, true); Engine.Step(); Input.SetKey(KeyCode.Escape, false); Engine.Step(); }

        /// <summary>A modal group on its own canvas, listed in the ModalManager.</summary>
        public G Group<G>(ModalGroupType type, int sortingOrder = 10) where G : ModalGroup
        {
            // The group sits under the holder on its own Canvas at sortingOrder and is appended to
            // modalGroupList, which Build starts empty.
            G group = Child<G>(go);
            group.groupType = type;
            group.modalCanvas = group.gameObject.AddComponent<Canvas>();
            group.modalCanvas.sortingOrder = sortingOrder;
            Get<ModalManager>().modalGroupList.Add(group);
            return group;
        }

        /// <summary>
        /// Key and rewardName both take key, then setup may adjust the asset; callers cast back to
        /// T since the return type is the base.
        /// </summary>
        public static GameRewardData Reward<T>(string key, Action<T> setup = null) where T : GameRewardData
        {
            T reward = ScriptableObject.CreateInstance<T>();
            reward.key = key; reward.rewardName = key;
            setup?.Invoke(reward);
            return reward;
        }

        /// <summary>Builds the holder (Awake and OnEnable after <c>more</c>), re-runs Grid's lookup, and with <c>boot</c> runs until the save data is ready.</summary>
        public static GameHolder Build(Action<GameHolder> more = null, bool boot = true)
        {
            var h = new GameHolder();
            Engine.Build(() =>
            {
                GameObject g = h.go = new GameObject("_holder");
                g.AddComponent<EventManager>();
                g.AddComponent<Managers>();
                foreach (Type t in new[] { typeof(FacebookManager), typeof(SharedConfiguration), typeof(NetworkManager), typeof(PurchaseManager), typeof(DataManager),
                    typeof(PlayFabManager), typeof(PlayFabSyncManager), typeof(AccountManager), typeof(PA_AdManager), typeof(InitialRewardManager), typeof(DailyRewardManager),
                    typeof(CloudSyncManager), typeof(GrantPermissionManager), typeof(PrizeManager), typeof(RewardHandler), typeof(CoinManager), typeof(PowerupManager),
                    typeof(LeaderboardReporter), typeof(GameCenterController), typeof(SocialRewardManager), typeof(ReviewHandler), typeof(TimeTracker), typeof(PiggyBankTimer),
                    typeof(LocalNotificationManager), typeof(ModalManager) })
                    g.AddComponent(t);
                // With boot false PlayFab does not log in on start and Build steps one frame
                // instead of waiting for the save data.
                g.GetComponent<PlayFabManager>().logInOnStart = boot;
                g.GetComponent<ModalManager>().modalGroupList = new List<ModalGroup>();
                // Spinner, LanguageController and AchievementReporter are added with their scene
                // fields filled.
                g.AddComponent<Spinner>().spinnerCanvas = Child<Canvas>(g, "SpinnerCanvas").gameObject;
                g.AddComponent<LanguageController>().confirmationDescription = Child<Text>(g);
                g.AddComponent<AchievementReporter>().achievements = new List<Achievement>();

                h.rewards = ScriptableObject.CreateInstance<GameRewardList>();
                // Two coin rewards, one fixed and one random over 5 to 9; then one power-up reward
                // per PowerupType keyed by its name, and one small chest of 50 coins and 2
                // power-ups.
                h.rewards.rewardList = new List<GameRewardData> { Reward<GameRewardData>("coins"), Reward<RandomGameRewardData>("coins_random", r => r.range = new Vector2(5, 9)) };
                h.rewards.powerupRewardList = new List<PowerupRewardData>();
                foreach (PowerupType p in Enum.GetValues(typeof(PowerupType)))
                    h.rewards.powerupRewardList.Add((PowerupRewardData)Reward<PowerupRewardData>(p.ToString(), r => r.powerupType = p));
                h.rewards.chestRewardList = new List<ChestRewardData> { (ChestRewardData)Reward<ChestRewardData>("chest_small", r => { r.noOfCoins = 50; r.noOfPowerups = 2; }) };
                h.rewards.membershipRewardList = new List<MembershipRewardData>();
                h.rewards.bundleRewardList = new List<BundleRewardData>();
                g.AddComponent<RewardsManager>().gameRewardList = h.rewards;
                g.GetComponent<RewardsManager>().promoHandler = g.GetComponent<SocialRewardManager>();

                var shop = g.AddComponent<ShopManager>();
                shop.shopItemData = ScriptableObject.CreateInstance<ShopItemListData>();
                shop.shopItemData.shopItemList = new List<ShopItem>();
                shop.shopData = ScriptableObject.CreateInstance<ShopRowData>();
                // One tab with one group and no rows; the item list and bundles start empty for
                // tests to fill.
                shop.shopData.tabs = new List<ShopTab> { new ShopTab { groups = new List<ShopGroup> { new ShopGroup { rows = new List<ShopRow>() } } } };
                shop.shopBundles = new List<ShopBundle>();

                var game = g.AddComponent<GameManager>();
                // Only the main menu and shop scenes are listed, under keys gs_main_menu and
                // gs_shop.
                game.gameSceneList = new List<GameScene> { new GameScene { key = "gs_main_menu", sceneName = "_MainMenu" }, new GameScene { key = "gs_shop", sceneName = "_Shop" } };
                game.gameMusicList = new List<GameMusic>();
                var sound = g.AddComponent<SoundManager>();
                sound.bgmSource = Child<AudioSource>(g, "BGM");
                sound.sfxSource = Child<AudioSource>(g, "SFX");
                sound.sounds = new List<GameSound>();

                var initialGroup = h.Group<InitialRewardModalGroup>(ModalGroupType.InitialReward);
                var initial = h.initialModal = initialGroup.initialRewardModal = Modal<InitialRewardModal>(initialGroup);
                initial.particleRewarder = Child<ParticleRewarder>(initial.gameObject);
                initial.descriptionHolder = Child<Text>(initial.gameObject, "Holder");
                initial.descriptionText = Child<Text>(initial.gameObject, "Description");
                // The localizer writes key initial_reward_desc into the description holder text.
                initial.localizer = initial.descriptionHolder.gameObject.AddComponent<Localizer>();
                initial.localizer.key = "initial_reward_desc";
                initial.localizer.text = initial.descriptionHolder;
                // This group is a plain child, not made through Group, so it gets no canvas and is
                // not listed in the ModalManager.
                var rewardGroup = Child<RewardModalGroup>(g);
                var reward = h.rewardModal = rewardGroup.rewardModal = Modal<RewardModal>(rewardGroup);
                reward.rewardName = Child<Text>(reward.gameObject, "Name");
                reward.rewardAmount = Child<Text>(reward.gameObject, "Amount");
                reward.watchAdGroup = new GameObject("WatchAd");

                // more runs before Grid is rebound, so components it adds to the holder are picked
                // up as well.
                more?.Invoke(h);
                // Grid's static constructor runs once per process: look its components up again on this holder, as it does
                foreach (var f in typeof(GameManager).Assembly.GetType("Grid").GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public))
                    f.SetValue(null, g.GetComponent(f.FieldType.Name));
            });
            // Waits up to five simulated seconds for the account's save data; otherwise one step
            // finishes start-up.
            if (boot) Assert.True(Engine.RunUntil(() => AccountManager.Instance.IsInitialized, 5f));
            else Engine.Step();
            return h;
        }
    }
}
