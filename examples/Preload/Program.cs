// The start: does the engine's part and no more. It builds the preload scene (the _holder object with the components Grid
// looks up and the Lanretor managers, the splash and the loading screen), registers the main menu scene, runs the frame
// loop and prints the log. The save data stays in a fixed folder, so the second run is not a first run;
// "--fresh" (or PA_FRESH=1) deletes it first.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Lanretor.Config;
using Lanretor.Data;
using Lanretor.Monetization;
using Lanretor.Network;
using Lanretor.PlayFab;
using Lanretor.Social;
using Lanretor.Util;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Runs the preload scene headless, reports whether the main menu was reached, and exits with 0 on
/// success or 1 on failure.
/// </summary>
static class Program
{
    /// <summary>
    /// Makes a child object named name under parent and adds a T to it. It returns the component so
    /// the caller can wire its fields straight away.
    /// </summary>
    static T Add<T>(GameObject parent, string name) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go.AddComponent<T>();
    }

    /// <summary>
    /// Nearly every manager ends up as a component of the one _holder object, so a lookup by
    /// component type finds them there. The modals and the loading screen are children of it, while
    /// the splash is a separate root object.
    /// </summary>
    static GameObject BuildPreloadScene()
    {
        var holder = new GameObject("_holder");
        holder.AddComponent<EventManager>();
        holder.AddComponent<Managers>();
        // These components keep their default field values; only the managers further down get
        // data wired in.
        foreach (Type t in new[] { typeof(FacebookManager), typeof(SharedConfiguration), typeof(NetworkManager), typeof(PurchaseManager), typeof(DataManager),
            typeof(PlayFabManager), typeof(PlayFabSyncManager), typeof(AccountManager), typeof(PA_AdManager), typeof(InitialRewardManager), typeof(DailyRewardManager),
            typeof(CloudSyncManager), typeof(GrantPermissionManager), typeof(PrizeManager), typeof(RewardHandler), typeof(CoinManager), typeof(PowerupManager),
            typeof(LeaderboardReporter), typeof(GameCenterController), typeof(SocialRewardManager), typeof(ReviewHandler), typeof(TimeTracker), typeof(PiggyBankTimer),
            typeof(LocalNotificationManager) })
            holder.AddComponent(t);
        // The spinner's canvas is a bare object parented to the holder. The next line reads it
        // back through GetComponent to do the parenting.
        holder.AddComponent<Spinner>().spinnerCanvas = new GameObject("SpinnerCanvas");
        holder.GetComponent<Spinner>().spinnerCanvas.transform.SetParent(holder.transform);
        holder.AddComponent<LanguageController>().confirmationDescription = Add<Text>(holder, "LanguageConfirmation");
        // With an empty list, AchievementReporter.CheckStat finds nothing to report. A null list
        // would throw in FindAll instead.
        holder.AddComponent<AchievementReporter>().achievements = new List<Achievement>();

        // Builds a reward table whose only entry is the "coins" reward.
        var coins = ScriptableObject.CreateInstance<GameRewardData>();
        coins.key = "coins"; coins.rewardName = "Coins";
        var rewards = ScriptableObject.CreateInstance<GameRewardList>();
        rewards.rewardList = new List<GameRewardData> { coins };
        // The other reward lists are set to empty lists rather than left null.
        rewards.powerupRewardList = new List<PowerupRewardData>(); rewards.chestRewardList = new List<ChestRewardData>();
        rewards.membershipRewardList = new List<MembershipRewardData>(); rewards.bundleRewardList = new List<BundleRewardData>();
        holder.AddComponent<RewardsManager>().gameRewardList = rewards;

        var shop = holder.AddComponent<ShopManager>();
        shop.shopItemData = ScriptableObject.CreateInstance<ShopItemListData>();
        shop.shopItemData.shopItemList = new List<ShopItem>();
        shop.shopData = ScriptableObject.CreateInstance<ShopRowData>();
        // The shop gets one tab holding one group, and that group has no rows.
        shop.shopData.tabs = new List<ShopTab> { new ShopTab { groups = new List<ShopGroup> { new ShopGroup { rows = new List<ShopRow>() } } } };
        shop.shopBundles = new List<ShopBundle>();

        var game = holder.AddComponent<GameManager>();
        // Maps scene keys to scene names. Only "_MainMenu" is registered with the engine in Main.
        game.gameSceneList = new List<GameScene> { new GameScene { key = "gs_main_menu", sceneName = "_MainMenu" }, new GameScene { key = "gs_shop", sceneName = "_Shop" } };
        game.gameMusicList = new List<GameMusic>();
        var sound = holder.AddComponent<SoundManager>();
        // BGM and SFX sit on separate child objects so each gets its own AudioSource.
        sound.bgmSource = Add<AudioSource>(holder, "BGM");
        sound.sfxSource = Add<AudioSource>(holder, "SFX");
        sound.sounds = new List<GameSound>();

        // the modals the start shows: the Initial Reward group and the reward group of the RewardHandler
        var modals = holder.AddComponent<ModalManager>();
        modals.modalGroupList = new List<ModalGroup>();
        var initialGroup = Add<InitialRewardModalGroup>(holder, "InitialRewardModalGroup");
        var initial = Add<InitialRewardModal>(initialGroup.gameObject, "InitialRewardModal");
        // A zero scale is the hidden state: BaseModal.Show sets the scale to one, and Main checks
        // for exactly that.
        initial.transform.localScale = Vector3.zero;
        initial.particleRewarder = Add<ParticleRewarder>(initial.gameObject, "ParticleRewarder");
        initial.particleRewarderOrigin = initial.transform;
        initial.descriptionHolder = Add<Text>(initial.gameObject, "DescriptionHolder");
        initial.descriptionText = Add<Text>(initial.gameObject, "Description");
        // The Localizer goes on the DescriptionHolder's object. It is given the key and the Text
        // it writes into.
        initial.localizer = initial.descriptionHolder.gameObject.AddComponent<Localizer>();
        initial.localizer.key = "initial_reward_desc";
        initial.localizer.text = initial.descriptionHolder;
        var confirm = Add<Button>(initial.gameObject, "ConfirmButton");
        // Main presses this button through onClick.Invoke, which calls initial.Confirm.
        confirm.onClick.AddListener(initial.Confirm);
        initialGroup.initialRewardModal = initial;
        var rewardGroup = Add<RewardModalGroup>(holder, "RewardModalGroup");
        var reward = Add<RewardModal>(rewardGroup.gameObject, "RewardModal");
        reward.transform.localScale = Vector3.zero;
        reward.rewardName = Add<Text>(reward.gameObject, "Name");
        reward.rewardAmount = Add<Text>(reward.gameObject, "Amount");
        rewardGroup.rewardModal = reward;
        // Both groups get their own Canvas drawn at sorting order 10, and both are registered with
        // the ModalManager.
        foreach (ModalGroup group in new ModalGroup[] { initialGroup, rewardGroup })
        {
            group.modalCanvas = group.gameObject.AddComponent<Canvas>();
            group.modalCanvas.sortingOrder = 10;
            modals.modalGroupList.Add(group);
        }
        initialGroup.groupType = ModalGroupType.InitialReward;

        // the loading screen: its doors' animation events start the load and play the door sound
        var loading = Add<LoadingScreen>(holder, "LoadingScreen");
        loading.gameObject.AddComponent<AudioSource>();
        var doors = loading.gameObject.AddComponent<Animator>();
        // Each call ties a value of the isDoorOpen parameter and a 0.5 to a method name. The false
        // entries name OnDoorsClose and StartLoadAction; the true entries name OnDoorsOpen and
        // FinishLoadAction.
        doors.AddParameterEvent("isDoorOpen", false, 0.5f, "OnDoorsClose");
        doors.AddParameterEvent("isDoorOpen", false, 0.5f, "StartLoadAction");
        doors.AddParameterEvent("isDoorOpen", true, 0.5f, "OnDoorsOpen");
        doors.AddParameterEvent("isDoorOpen", true, 0.5f, "FinishLoadAction");

        // The splash uses a loadTime of 2 and has a SplashImage child.
        var splash = new GameObject("Splash").AddComponent<Splash>();
        splash.splashImage = new GameObject("SplashImage");
        splash.splashImage.transform.SetParent(splash.transform);
        splash.loadTime = 2f;
        return holder;
    }

    static int Main(string[] args)
    {
        Engine.Reset(); // the engine starts first: its reset sets the default data folder
        // This is set after Engine.Reset so it replaces the default folder. The temp-folder path
        // is the same on every run, so save data carries over between runs.
        Application.DataRoot = Path.Combine(Path.GetTempPath(), "PocketArcadeStart");
        // Either flag deletes the whole folder recursively, before anything reads save data.
        if (args.Contains("--fresh") || Environment.GetEnvironmentVariable("PA_FRESH") == "1")
            if (Directory.Exists(Application.DataRoot)) Directory.Delete(Application.DataRoot, true);
        Debug.Log("Save data folder: " + Application.persistentDataPath);

        // Loading "_MainMenu" runs this factory, which makes a MainMenu object with a Canvas.
        Engine.RegisterScene("_MainMenu", () => new GameObject("MainMenu").AddComponent<Canvas>());
        SceneManager.sceneLoaded += (scene, mode) => Debug.Log("Scene loaded: " + scene.name);
        Engine.Build(() => BuildPreloadScene());

        // The predicate holds once the active scene is "_MainMenu". The 20f is the limit on the
        // wait, and atMenu is false if it runs out first.
        bool atMenu = Engine.RunUntil(() => SceneManager.GetActiveScene().name == "_MainMenu", 20f);
        // Runs one more second of frames so that whatever the menu shows at start has time to
        // appear.
        Engine.Run(1f);
        var initial = UnityEngine.Object.FindObjectOfType<InitialRewardModal>();
        // Only a scale of exactly one counts as shown; a hidden modal sits at zero.
        bool shown = initial.transform.localScale == Vector3.one;
        Debug.Log("Main menu loaded: " + atMenu + "; Initial Reward modal shown: " + shown);
        if (shown)
        {
            Debug.Log("(the player taps Confirm)");
            // Finds the button by the child name given in BuildPreloadScene.
            initial.transform.Find("ConfirmButton").GetComponent<Button>().onClick.Invoke();
            // Runs two more seconds so the effects of the confirm can play out before coins are
            // read.
            Engine.Run(2f);
        }
        // SaveData goes through DataManager and PlayFabSyncManager, so both must be on the holder.
        Debug.Log("Coins: " + UnityEngine.Object.FindObjectOfType<CoinManager>().Coins + ", boot count: " + AccountManager.Instance.SaveData.BootCount);
        Engine.Quit();
        // The exit code depends only on reaching the menu, not on the modal or the coins.
        return atMenu ? 0 : 1;
    }
}
