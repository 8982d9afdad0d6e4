/*
 * Integration tests that build the whole game through GameHolder.Build and then drive it with
 * simulated frames, key presses and scene loads. The optional callback of GameHolder.Build can add
 * scene entries, music, modals or achievements before the managers start. Assertions read manager
 * state through h.Get and the persisted PlayerData through h.Save. The save test resets the engine
 * but keeps Application.DataRoot, so the rebuilt game loads what the first one wrote when it was
 * paused.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lanretor.Data;
using Lanretor.Util;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace PocketArcade.Tests
{
    /// <summary>Issue 5: boot, scenes, save data, coins, power-ups, time and scores.</summary>
    public class CoreTests : EngineTest
    {
        // Job 1
        [Fact]
        public void FirstBoot_ShowsTheInitialReward_InTheMainMenu_AndConfirmingAwardsItOnce()
        {
            Engine.RegisterScene("_MainMenu", () => new GameObject("MainMenu"));
            // The splash, with a 1 s load time, is built through the callback. The boot count is
            // already 1 right after the build. The reward modal stays hidden until the menu scene
            // is active and one more frame has run.
            var h = GameHolder.Build(more => Engine.Build(() => new GameObject("Splash").AddComponent<Splash>().loadTime = 1f));
            Assert.Equal(1, h.Save.BootCount);
            Assert.False(GameHolder.Shown(h.initialModal));
            Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "_MainMenu", 3f));
            Engine.Step();
            Assert.True(GameHolder.Shown(h.initialModal));
            Assert.Equal("Here are 150 coins to get you started.", h.initialModal.descriptionText.text);

            // Confirming twice must still award the 150 coins only once and leave the reward
            // marked claimed.
            h.initialModal.Confirm();
            h.initialModal.Confirm();
            Engine.Run(2f);
            Assert.Equal(150, h.Get<CoinManager>().Coins);
            Assert.False(GameHolder.Shown(h.initialModal) || h.Get<ModalManager>().IsShowingModal()); // its group closed too
            Assert.Equal(RewardState.Claimed, h.Save.GetGameReward(RewardType.Initial_Reward));
        }

        // Job 2
        [Fact]
        public void LoadScene_ClosesTheDoors_LoadsItWithItsMusic_OpensThem_AndTheShopLoadsAdditively()
        {
            var music = new AudioClip();
            Engine.RegisterScene("_Hoop", () => new GameObject("Hoop"));
            Engine.RegisterScene("_Shop", () => new GameObject("Shop"));
            LoadingScreen loading = null;
            var h = GameHolder.Build(more =>
            {
                // The scene entry and the music entry share the key gs_hoop, and the test expects
                // that music to be playing once the scene is loaded.
                more.Get<GameManager>().gameSceneList.Add(new GameScene { key = "gs_hoop", sceneName = "_Hoop", gameMachine = GameMachine.HoopHero });
                more.Get<GameManager>().gameMusicList.Add(new GameMusic { key = "gs_hoop", bgm = music });
                loading = GameHolder.Child<LoadingScreen>(more.go);
                loading.gameObject.AddComponent<AudioSource>();
                loading.gameObject.AddComponent<Animator>().AddParameterEvent("isDoorOpen", false, 0.5f, "StartLoadAction");
            });
            var game = h.Get<GameManager>();
            var seen = new List<string>();
            EventManager.Instance.AddListener<OnChangeSceneStartEvent>(e => seen.Add("change"));
            EventManager.Instance.AddListener<OnLoadSceneStartEvent>(e => seen.Add("load"));
            EventManager.Instance.AddListener<OnBackPressedEvent>(e => seen.Add("back"));
            // The doors start open so that LoadScene can be seen closing them on its first frame.
            loading.doorAnimator.SetBool("isDoorOpen", true);

            // Only the change-scene event fires on the first frame. The load-start event comes
            // later, as the final sequence check shows.
            game.LoadScene("gs_hoop");
            Engine.Step();
            Assert.Equal(new[] { "change" }, seen);
            Assert.False(loading.doorAnimator.GetBool("isDoorOpen"));
            Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "_Hoop", 2f));
            Assert.True(loading.doorAnimator.GetBool("isDoorOpen"));
            Assert.Equal(music, Grid_Sound(h).BGM.clip);
            Assert.Equal(GameMachine.HoopHero, game.LoadedGameScene.gameMachine);

            int unloaded = 0;
            game.OnUnloadShop += () => unloaded++;
            // The shop loads additively, so Hoop's object must still exist alongside Shop.
            // Unloading removes Shop and fires OnUnloadShop exactly once.
            game.LoadShop();
            Engine.Step();
            Assert.True(game.IsShopLoaded && GameObject.Find("Shop") != null && GameObject.Find("Hoop") != null);
            game.UnloadShop();
            Engine.Step();
            Assert.True(!game.IsShopLoaded && unloaded == 1 && GameObject.Find("Shop") == null);

            // Escape is held for one frame and released on the next, which adds a single
            // back-pressed event after the two scene events.
            Input.SetKey(KeyCode.Escape, true);
            Engine.Step();
            Input.SetKey(KeyCode.Escape, false);
            Engine.Step();
            Assert.Equal(new[] { "change", "load", "back" }, seen);
        }

        static SoundManager Grid_Sound(GameHolder h) { return h.Get<SoundManager>(); }

        // Jobs 2 and 3: the last game, coins, power-ups, prizes and settings come back after a restart; pause saves
        [Fact]
        public void SaveData_SurvivesARestart_AndPauseSavesIt()
        {
            var h = GameHolder.Build();
            h.Save.LastGamePlayed = (int)GameMachine.HoopHero;     // the first machine is not taken for the menus' scenes
            h.Get<CoinManager>().AddCoin(40);
            h.Get<PowerupManager>().AddPowerup(PowerupType.AW_ZeroGravity, 2);
            h.Get<PrizeManager>().CollectPrize("duck", "octo_claw");
            h.Save.SetStat("HH_Max_Score", 9);
            h.Save.IsMusicEnabled = false;
            h.Save.SetGameReward(RewardType.FB_Login, RewardState.Claimed);
            // Pausing is the only thing that saves these values before the reset.
            Engine.Pause(true);

            // DataRoot is copied before Engine.Reset and restored after it, so the rebuilt game
            // reads the same save location.
            string root = Application.DataRoot;
            Engine.Reset();
            Application.DataRoot = root;
            // The rebuilt game needs a HoopHero scene entry so that the saved last game can
            // resolve to the gs_hoop scene.
            var game = GameHolder.Build(more => more.Get<GameManager>().gameSceneList.Add(new GameScene { key = "gs_hoop", gameMachine = GameMachine.HoopHero }));
            var s = game.Save;
            // A BootCount of 2 shows that each build counts as one boot. The prize was collected
            // once, so its quantity is 1.
            Assert.Equal((40, 2, 1, 9, false, 2), (game.Get<CoinManager>().Coins, s.GetPowerUp(PowerupType.AW_ZeroGravity), s.CollectedPrizes.Single().Qty, s.GetStat("HH_Max_Score"), s.IsMusicEnabled, s.BootCount));
            Assert.Equal(RewardState.Claimed, s.GetGameReward(RewardType.FB_Login));
            Assert.Equal("gs_hoop", game.Get<GameManager>().LoadedGameScene.key);
        }

        // Job 4
        [Fact]
        public void Coins_RestockOnePerCountdownUpToTheLimit_AndThePiggyBankFillsAndEmpties()
        {
            var h = GameHolder.Build();
            var coins = h.Get<CoinManager>();
            // With a limit of 2 and a 1 s countdown, 3.1 s would allow three restocks from zero,
            // but the count stops at 2 and the saved value matches it.
            coins.coinLimit = 2;
            coins.coinTimer.countdownTime = 1f;
            coins.AddCoin(3);
            coins.UseCoin(3);
            var piggy = h.Get<PiggyBankTimer>();
            piggy.dropTime = 1f;
            int updates = 0;
            EventManager.Instance.AddListener<OnUpdatePiggyBankEvent>(e => updates++);
            Engine.Run(3.1f);
            Assert.Equal(2, coins.Coins);
            Assert.Equal(2, h.Save.Coins);

            // With a 1 s drop time, the piggy bank raised three updates in 3.1 s and holds 15
            // coins. Resetting it empties the saved count.
            Assert.Equal((15, 3), (piggy.GetPiggyBankCoins(), updates));
            piggy.ResetPiggyBank();
            Assert.Equal(0, h.Save.PiggyBankCoins);
        }

        // Job 6
        [Fact]
        public void Powerups_AreAddedUsedSetAndCounted_InSaveData_WithAnUpdateEach()
        {
            var h = GameHolder.Build();
            var powerups = h.Get<PowerupManager>();
            var updates = new List<PowerupType>();
            powerups.OnUpdatePowerup += (m, t) => updates.Add(t);
            // Adding 3 and then using 1 leaves 2, and SetPowerup overwrites the count with 7. Each
            // of the three calls raises OnUpdatePowerup with its type, in call order.
            powerups.AddPowerup(PowerupType.HH_BigHoop, 3);
            powerups.UsePowerup(PowerupType.HH_BigHoop, 1);
            powerups.SetPowerup(PowerupType.AW_LuckyWhacker, 7);
            Assert.Equal((2, 7), (powerups.GetCount(PowerupType.HH_BigHoop), h.Save.GetPowerUp(PowerupType.AW_LuckyWhacker)));
            Assert.Equal(new[] { PowerupType.HH_BigHoop, PowerupType.HH_BigHoop, PowerupType.AW_LuckyWhacker }, updates);
            // RandomPowerup is drawn 60 times and AW_LuckyWhacker must appear at least once, so
            // this check depends on the chance of drawing it.
            Assert.Contains(PowerupType.AW_LuckyWhacker, Enumerable.Range(0, 60).Select(i => powerups.RandomPowerup()));
        }

        // Job 12
        [Fact]
        public void PlayedTime_Scores_Achievements_AndTheEarnEffect_AreRecorded()
        {
            var h = GameHolder.Build(more => more.Get<AchievementReporter>().achievements.Add(new Achievement { achievementId = "ach_hoop", stat = "HH_Max_Score", target = 50 }));
            // The short sleep lets real time pass, so the recorded total play time is above zero.
            System.Threading.Thread.Sleep(20);
            h.Get<TimeTracker>().RecordTime();
            Assert.True(h.Save.TotalTimePlayed > TimeSpan.Zero);

            // A stat of 60 against the achievement's target of 50 is reported as 100 percent
            // progress, while the leaderboard gets the raw 60 as a long.
            h.Save.SetStat("HH_Max_Score", 60);
            h.Get<LeaderboardReporter>().RecordScore(LeaderboardReporter.HH_Leaderboard);
            h.Get<AchievementReporter>().CheckStat("HH_Max_Score");
            Assert.Equal((LeaderboardReporter.HH_Leaderboard, 60L), Social.ReportedScores.Single());
            Assert.Equal(("ach_hoop", 100.0), Social.ReportedProgress.Single());

            var clip = new AudioClip();
            // The sound is registered under uc_prize_effect before the effect is built, and after
            // one frame the effect's audio source holds that clip.
            h.Get<SoundManager>().sounds.Add(new GameSound { key = "uc_prize_effect", clip = clip });
            var effect = Engine.Build(() => { var e = new GameObject("Effect"); e.AddComponent<AudioSource>(); return e.AddComponent<EarnEffect>(); });
            Engine.Step();
            Assert.Equal(clip, effect.audioSource.clip);
        }
    }
}
