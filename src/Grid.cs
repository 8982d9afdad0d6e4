/*
 * Static service locator: the static constructor finds the "_holder" GameObject and pulls each
 * manager component off it by type name into a static field. Other classes then reach the managers
 * through these fields, for example Grid.coinManager. SafeFind and SafeComponent report a missing
 * object or component through BigProblem, which floods the console and pauses the editor.
 */
using UnityEngine;

static class Grid
{
    public static Spinner spinner;
    public static ModalManager modalManager;
    public static InitialRewardManager initialRewardManager;
    public static DailyRewardManager dailyRewardManager;
    public static CloudSyncManager cloudSyncManager;
    public static LanguageController languageController;
	public static GrantPermissionManager grantPermissionManager;
    public static PrizeManager prizeManager;
    public static ShopManager shopManager;
    public static RewardHandler rewardHandler;
    public static GameManager gameManager;
    public static CoinManager coinManager;
    public static RewardsManager rewardsManager;
    public static SoundManager soundManager;
    public static PowerupManager powerupManager;
    public static AchievementReporter achievementReporter;
    public static LeaderboardReporter leaderboardReporter;
    public static GameCenterController gameCenterController;
    public static SocialRewardManager socialRewardManager;
    public static ReviewHandler reviewHandler;
    public static TimeTracker timeTracker;
    public static PiggyBankTimer piggyBankTimer;

    /// <summary>
    /// Runs once, before any static member is first used. The fields are never refreshed
    /// afterwards, so the holder object must exist in the loaded scenes at that moment.
    /// </summary>
    static Grid() 
    {
        // Every component below is read from this one object, so all of the managers must be
        // attached to it.
        GameObject g = SafeFind ("_holder");
        // GetComponent by string returns a plain Component, which is then cast to the field's
        // type. Each string must match the component's class name exactly.
        spinner = (Spinner)SafeComponent (g, "Spinner");
        modalManager = (ModalManager)SafeComponent (g, "ModalManager");
        initialRewardManager = (InitialRewardManager)SafeComponent(g, "InitialRewardManager");
        dailyRewardManager = (DailyRewardManager)SafeComponent(g, "DailyRewardManager");
        cloudSyncManager = (CloudSyncManager)SafeComponent(g, "CloudSyncManager");
        languageController = (LanguageController)SafeComponent(g, "LanguageController");
        grantPermissionManager = (GrantPermissionManager)SafeComponent(g, "GrantPermissionManager");
        prizeManager = (PrizeManager)SafeComponent(g, "PrizeManager");
        shopManager = (ShopManager)SafeComponent(g, "ShopManager");
        rewardHandler = (RewardHandler)SafeComponent(g, "RewardHandler");
        gameManager = (GameManager)SafeComponent(g, "GameManager");
        coinManager = (CoinManager)SafeComponent(g, "CoinManager");
        rewardsManager = (RewardsManager)SafeComponent(g, "RewardsManager");
        soundManager = (SoundManager)SafeComponent(g, "SoundManager");
        powerupManager = (PowerupManager)SafeComponent(g, "PowerupManager");
        achievementReporter = (AchievementReporter)SafeComponent(g, "AchievementReporter");
        leaderboardReporter = (LeaderboardReporter)SafeComponent(g, "LeaderboardReporter");
        gameCenterController = (GameCenterController)SafeComponent(g, "GameCenterController");
        socialRewardManager = (SocialRewardManager)SafeComponent(g, "SocialRewardManager");
        reviewHandler = (ReviewHandler)SafeComponent(g, "ReviewHandler");
        timeTracker = (TimeTracker)SafeComponent(g, "TimeTracker");
        piggyBankTimer = (PiggyBankTimer)SafeComponent(g, "PiggyBankTimer");
    }

    /// <summary>
    /// Calling any Grid member forces the static constructor to run, so an early call to this
    /// method resolves all the fields up front.
    /// </summary>
    public	static	void	SayHello()
    {
        Debug.Log ( "Confirming to developer that the Grid is working fine." );
    }

    static GameObject SafeFind (string s)
    {
        // GameObject.Find searches only active objects, so an inactive _holder counts as missing.
        GameObject g = GameObject.Find (s);
        if (g == null)
            BigProblem ("The " + s + " game object is not in this scene. You're stuffed.");
        return g;
    }

    static Component SafeComponent (GameObject g, string s)
    {
        Component c = g.GetComponent (s);
        // A null result means no component with that type name is attached to g.
        if (c == null)
            BigProblem ("The " + s + " component is not there. You're stuffed.");
        return c;
    }

    static void BigProblem (string error)
    {
        // Each message is logged ten times so it stands out in the console.
        for (int i=10; i>0; i--)
            Debug.LogError ( " >>>>>>>>>>>> Cannot proceed... " + error );
        for (int i=10; i>0; i--)
            Debug.LogError ( " !!! Is it possible you just forgot to launch from scene zero, the preload scene." );
        // Debug.Break pauses play in the editor, but the calling code keeps running and still gets
        // the value that was looked up.
        Debug.Break ();
    }
}
