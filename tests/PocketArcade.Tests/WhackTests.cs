/*
 * Plays Alien Whack through the test engine. Load builds the holder with coin and power-up warning
 * groups, sets the player's coins and gives one of each Alien Whack power-up, then builds a scene:
 * a machine with six poppers, a spawner, a round manager with one round template, a prize handler
 * and three power-up buttons. StartRound1 starts a game and waits for poppers to rise; each fact
 * then taps poppers by sending OnMouseDown, uses power-ups through the handler and checks coins,
 * lives, score, rounds and saved stats.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lanretor.Coin;
using Lanretor.Recycler;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace PocketArcade.Tests
{
    /// <summary>Issue 8: Alien Whack, the whack-a-mole machine.</summary>
    public class WhackTests : EngineTest
    {
        GameHolder h;
        WhackamoleManager game;
        Whackamole machine;
        RoundManager rounds;
        WhackamolePrizeManager prizes;
        NoCoinsWarningModalGroup noCoins;
        NoPowerUpWarningModalGroup noPowerups;
        /// <summary>
        /// Buttons by type, filled while the scene is built so UsePowerup can find them.
        /// </summary>
        readonly Dictionary<PowerupType, WhackamolePowerup> powerup = new Dictionary<PowerupType, WhackamolePowerup>();

        /// <summary>
        /// Lives are counted as the active life icons.
        /// </summary>
        int Lives { get { return machine.life.lifeIcons.Count(x => x.activeSelf); } }
        int Coins { get { return h.Get<CoinManager>().Coins; } }
        /// <summary>
        /// Popped poppers among the selected ones, taken again on each read.
        /// </summary>
        List<Popper> Up { get { return machine.popController.SelectedPoppers.Where(p => p.IsPopped).ToList(); } }
        static Mole MoleOf(Popper p) { return p.GetComponentInChildren<Mole>(); }
        List<Popper> Aliens { get { return Up.Where(p => MoleOf(p).IsEnemy).ToList(); } }
        /// <summary>
        /// RequireReceiver makes Unity report an error when nothing on the popper handles the tap.
        /// </summary>
        static void Tap(Popper p) { p.gameObject.SendMessage("OnMouseDown", SendMessageOptions.RequireReceiver); }
        /// <summary>
        /// canHit false makes a must-not-hit astronaut, and lifeUp makes the heart.
        /// </summary>
        static GameObject MolePrefab(string name, int score, bool canHit = true, bool lifeUp = false)
        {
            return Engine.Prefab(name, g => { Mole m = g.AddComponent<Mole>(); m.score = score; m.canHit = canHit; m.isLifeUp = lifeUp; });
        }

        /// <summary>The Alien Whack scene as it loads: 6 holes; a round pops 3 holding <c>aliens</c> aliens (10 points) and must-not-hit
        /// astronauts, for <c>duration</c> seconds; a bonus round every <c>bonus</c> rounds; 3 lives; a game costs 5 coins.</summary>
        void Load(int coins = 20, int aliens = 2, float duration = 2f, int bonus = 3, float popTime = 0.2f)
        {
            h = GameHolder.Build(more =>
            {
                noCoins = more.Group<NoCoinsWarningModalGroup>(ModalGroupType.NoCoinsWarning);
                noCoins.noCoinsWarningModal = GameHolder.Modal<NoCoinsWarningModal>(noCoins);
                noPowerups = more.NoPowerupWarning();
                more.Get<ShopManager>().shopItemData.powerupList = new List<ShopItem> { GameHolder.PowerupItem(PowerupType.AW_ZeroGravity) };
                more.go.AddComponent<PAUtils>();
            });
            // Spends whatever the holder starts with and then adds the asked amount, so the
            // balance is exactly coins.
            h.Get<CoinManager>().UseCoin(Coins);
            h.Get<CoinManager>().AddCoin(coins);
            foreach (PowerupType t in new[] { PowerupType.AW_MightyMallet, PowerupType.AW_ZeroGravity, PowerupType.AW_LuckyWhacker })
                h.Get<PowerupManager>().AddPowerup(t, 1);
            // An empty Shop object is enough for the pause test's LoadShop.
            Engine.RegisterScene("_Shop", () => new GameObject("Shop"));
            GameObject alien = MolePrefab("Alien", 10), astronaut = MolePrefab("Astronaut", 0, false), prize = MolePrefab("Prize", 0), heart = MolePrefab("Heart", 0, true, true);
            GameObject banner = Engine.Prefab("CoinBanner", g => g.AddComponent<CoinBanner>().amountText = GameHolder.Child<Text>(g));
            var particles = new List<GameObject> { Engine.Prefab("whack_particles"), Engine.Prefab("lucky_particles"), Engine.Prefab("gravity_particles") };
            GameObject xMark = Engine.Prefab("XMark");
            Engine.Build(() =>
            {
                var root = new GameObject("AlienWhack");
                GameHolder.Child<ObjectRecycler>(root).prefabs = particles;
                machine = GameHolder.Child<Whackamole>(root);
                game = GameHolder.Child<WhackamoleManager>(root);
                game.machine = game.whackamole = machine;
                game.scoreLabel = GameHolder.Child<Text>(root, "Score");
                game.gamePanel = new GameObject("GamePanel");
                game.startPanel = GameHolder.Child<StartPanel>(root);
                game.startPanel.highScoreStat = "AW_Max_Score";
                game.startPanel.highScoreText = GameHolder.Child<Text>(game.startPanel.gameObject);
                game.coinPanel = GameHolder.Child<CoinPanel>(root);
                game.coinPanel.coinText = GameHolder.Child<Text>(game.coinPanel.gameObject);
                game.continueHandler = GameHolder.Child<ContinueHandler>(root);
                game.continueHandler.continuePanel = new GameObject("ContinuePanel");
                game.startTimer = machine.startTimer = GameHolder.Child<StartTimer>(root);
                machine.startTimer.timerText = GameHolder.Child<Text>(root, "Timer");
                machine.life = GameHolder.Child<Life>(root);
                machine.life.lifeIcons = new[] { new GameObject("Life1"), new GameObject("Life2"), new GameObject("Life3") };
                machine.gameCamera = GameHolder.Child<GameCamera>(root);
                machine.xMark = xMark;
                machine.coinBannerPrefab = banner;
                machine.bannerParent = GameHolder.Child<RectTransform>(root, "Banners");
                // The lucky whacker always triggers (chance 1) with multiplier 5, which the tests
                // see as a +5 banner per alien hit.
                machine.luckyWhackerProb = new[] { new Whackamole.LuckyWhackerChance { multiplier = 5, percentChance = 1f } };

                PopController pop = machine.popController = GameHolder.Child<PopController>(root);
                pop.machine = machine;
                pop.popTime = popTime;
                // Six poppers, each linked back to the machine.
                pop.poppers = Enumerable.Range(0, 6).Select(i => { Popper p = GameHolder.Child<Popper>(pop.gameObject); p.machine = machine; return p; }).ToList();
                MoleSpawner spawner = machine.moleSpawner = GameHolder.Child<MoleSpawner>(root);
                spawner.alienPrefabs = new[] { alien };
                spawner.itemPrefabs = new[] { astronaut };
                spawner.prizePrefab = prize;
                spawner.lifeUpPrefab = heart;
                // No hearts unless a test raises this chance.
                spawner.lifeUpChance = 0f;
                rounds = machine.roundManager = GameHolder.Child<RoundManager>(root);
                rounds.bonusRoundInterval = bonus;
                // A single template: exactly 3 holes, exactly aliens aliens, lasting duration
                // seconds.
                rounds.roundDataList = new List<RoundData> { new RoundData { minHoles = 3, maxHoles = 3, minAlienCount = aliens, maxAlienCount = aliens, duration = duration } };

                PrizeHandler prizeHandler = machine.prizeHandler = GameHolder.Child<PrizeHandler>(root);
                prizes = prizeHandler.prizeManager = GameHolder.Child<WhackamolePrizeManager>(root);
                prizes.roundManager = prizeHandler.roundManager = rounds;
                prizeHandler.manager = game;
                prizeHandler.prizeText = GameHolder.Child<Text>(root, "Prize");
                prizes.prizeItemData = ScriptableObject.CreateInstance<PrizeItemData>();
                prizes.prizeItemData.itemList = new List<PrizeItem> { new PrizeItem { key = "Coin", coins = 1 }, new PrizeItem { key = "CoinStack", coins = 10 }, new PrizeItem { key = "alien_plush" } };
                // Each array has one entry per bonus round; the test expects round 4, the second
                // bonus, to use index 1: always a 10-coin stack and never an item prize.
                prizes.singleCoinChance = new[] { 1f, 0f };
                prizes.coinBundleChance = new[] { 0f, 1f };
                prizes.prizeChance = new[] { 0f, 0f };

                WhackamolePowerupHandler handler = game.powerupHandler = machine.powerupHandler = GameHolder.Child<WhackamolePowerupHandler>(root);
                handler.machine = machine;
                handler.gravityPowerTransform = root.transform;
                handler.powerups = new[] { PowerupType.AW_MightyMallet, PowerupType.AW_ZeroGravity, PowerupType.AW_LuckyWhacker }.Select(t =>
                {
                    var button = new GameObject(t.ToString());
                    button.transform.SetParent(root.transform);
                    Cooldown cooldown = button.AddComponent<Cooldown>();
                    // A 5 s cooldown per button.
                    cooldown.cooldownTime = 5f;
                    WhackamolePowerup p = powerup[t] = button.AddComponent<WhackamolePowerup>();
                    p.cooldown = cooldown;
                    p.powerupType = t;
                    p.quantity = GameHolder.Child<Quantity>(button);
                    p.quantity.countText = GameHolder.Child<Text>(button);
                    p.buttonSource = p.powerupSource = button.AddComponent<AudioSource>();
                    return p;
                }).ToArray();
            });
            // One step so the scene's components start before a test runs.
            Engine.Step();
        }

        /// <summary>
        /// Waits up to 4 s, enough for the 3 s countdown, until the machine is started and poppers
        /// are up.
        /// </summary>
        void StartRound1()
        {
            game.StartGame();
            Assert.True(Engine.RunUntil(() => machine.IsStarted && machine.popController.HasPoppedPoppers(), 4f));
        }

        void UsePowerup(PowerupType t) { machine.powerupHandler.UsePowerup(powerup[t]); }

        // Job 1
        [Fact]
        public void StartGame_TakesTheCost_HidesTheStartPanel_AndRoundsRunAfterTheCountdown()
        {
            Load();
            game.StartGame();
            // 20 − 5 = 15 coins, the start panel hidden and one play counted.
            Assert.Equal((15, false, 1), (Coins, game.startPanel.gameObject.activeSelf, h.Save.GetStat("AW_Play")));
            // At 2.9 s the countdown still reads 1 and no round has begun; 0.2 s later round 1 is
            // up with 3 holes and 2 aliens.
            Engine.Run(2.9f);
            Assert.Equal((false, 0, "1"), (machine.IsStarted, rounds.Round, machine.startTimer.timerText.text));
            Engine.Run(0.2f);
            Assert.Equal((true, 1, 3, 2), (machine.IsStarted, rounds.Round, Up.Count, Aliens.Count));
        }

        // Job 1: without enough coins the warning shows and nothing starts
        [Fact]
        public void StartGame_WithoutEnoughCoins_ShowsTheNoCoinsWarning_AndStartsNothing()
        {
            // 4 coins are one short of the 5-coin game.
            Load(coins: 4);
            game.StartGame();
            Engine.Run(4f);
            Assert.True(GameHolder.Shown(noCoins.noCoinsWarningModal));
            Assert.Equal((4, false, true, 0), (Coins, machine.IsStarted, game.startPanel.gameObject.activeSelf, h.Save.GetStat("AW_Play")));
        }

        // Job 2
        [Fact]
        public void Hits_Score_Strikes_CostLives_AndNoLivesLeftEndsTheGame()
        {
            Load();
            StartRound1();
            List<Popper> aliens = Aliens;
            Tap(aliens[0]);
            // A second tap on the same alien adds nothing: still 10 points and one hit.
            Tap(aliens[0]);
            Assert.Equal((10, "10", 1), (game.GetScore(), game.scoreLabel.text, h.Save.GetStat("AW_Alien_Hits")));
            // Tapping the astronaut costs a life and leaves an X mark, with no points taken.
            Tap(Up.Single(p => !MoleOf(p).CanHit));
            Assert.Equal((2, 10), (Lives, game.GetScore()));
            Assert.NotNull(GameObject.Find("XMark(Clone)"));

            Assert.True(Engine.RunUntil(() => rounds.Round == 2, 3f)); // the alien left goes back unhit
            // By round 2 two lives are gone, one to the strike and one to the escaped alien; score
            // 10 and level 1 are saved.
            Assert.Equal((1, 10, 1), (Lives, h.Save.GetStat("AW_Max_Score"), h.Save.GetStat("AW_Max_Level")));
            Assert.True(Engine.RunUntil(() => Up.Count == 3, 1f));
            Tap(Aliens[0]);                                            // the last round's points reach the leaderboard
            Assert.True(Engine.RunUntil(() => machine.IsStopped, 3f));
            // The second round's unhit alien takes the last life, and the continue panel opens.
            Assert.Equal((0, 2, true), (Lives, h.Save.GetStat("AW_Max_Level"), game.continueHandler.continuePanel.activeSelf));
            // 10 + 10 = 20 points reported to the Alien Whack board.
            Assert.Equal((LeaderboardReporter.AW_Leaderboard, 20L), Social.ReportedScores.Last());
            Assert.Empty(Up);
        }

        // Job 3
        [Fact]
        public void BonusRounds_HoldPrizes_ALifeUp_OrCoinsByTheRoundsChances()
        {
            // No aliens, half-second rounds and a bonus every 2 rounds.
            Load(aliens: 0, duration: 0.5f, bonus: 2);
            machine.moleSpawner.lifeUpChance = 1f;
            StartRound1();
            Tap(Up[0]); // an astronaut: a strike
            Assert.True(Engine.RunUntil(() => rounds.IsBonusRound && Up.Count == 3, 3f));
            // With life-up chance 1 every bonus hole holds a heart; one tap restores the lost life
            // and clears all three.
            Assert.True(Up.All(p => MoleOf(p).IsLifeUp));
            Tap(Up[1]);
            Assert.Equal((3, 0), (Lives, Up.Count));

            machine.moleSpawner.lifeUpChance = 0f;
            Assert.True(Engine.RunUntil(() => rounds.Round == 4 && Up.Count == 3, 5f));
            Tap(Up[2]);
            // 15 coins after the game's cost plus the 10-coin stack gives 25.
            Assert.Equal((25, 25, 2), (Coins, h.Save.Coins, h.Save.GetStat("Bonus_Round_Played"))); // round 4 takes the second chances: a coin stack
            Assert.Equal("+10", machine.prizeHandler.prizeText.text);
            // The game keeps running after the bonus rounds.
            Assert.True(Engine.RunUntil(() => rounds.Round == 5 && Up.Count == 3, 3f));
        }

        // Job 4: the mighty mallet and the lucky whacker; the delegate refuses a power-up with no hittable alien up
        [Fact]
        public void MightyMallet_HitsEveryAlien_AndLuckyWhacker_AddsBonusCoinsPerHit()
        {
            Load();
            // Used before the game starts, the power-up is refused and the stock stays 1.
            UsePowerup(PowerupType.AW_MightyMallet);
            Assert.Equal(1, h.Save.GetPowerUp(PowerupType.AW_MightyMallet));
            StartRound1();

            UsePowerup(PowerupType.AW_LuckyWhacker);
            Tap(Aliens[0]);
            // 15 + 5 lucky bonus = 20 coins for one 10-point hit.
            Assert.Equal((20, 10), (Coins, game.GetScore()));
            Assert.Equal("+5", GameObject.Find("CoinBanner(Clone)").GetComponent<CoinBanner>().amountText.text);

            UsePowerup(PowerupType.AW_MightyMallet);
            // The mallet hits the remaining alien: score 20, another +5 coins, and no life lost.
            Assert.Equal((25, 20, 3), (Coins, game.GetScore(), Lives));
            Assert.Empty(Aliens);
            Assert.Equal((0, 0, 2, 1), (h.Save.GetPowerUp(PowerupType.AW_MightyMallet), h.Save.GetPowerUp(PowerupType.AW_LuckyWhacker), h.Save.GetStat("Powerup_Used"), h.Save.GetStat("AW_MightyMallet_Used")));
            Assert.Equal("0", powerup[PowerupType.AW_MightyMallet].quantity.countText.text);

            Assert.True(Engine.RunUntil(() => rounds.Round == 2, 3f));
            // The lucky whacker stops once the round ends.
            Assert.False(machine.powerupHandler.IsPowerupActivated(PowerupType.AW_LuckyWhacker));
            UnityEngine.Object.Destroy(powerup[PowerupType.AW_MightyMallet].gameObject);
            Engine.Step();                           // a destroyed button no longer follows the count
            h.Get<PowerupManager>().SetPowerup(PowerupType.AW_MightyMallet, 4);
            Assert.Equal("0", powerup[PowerupType.AW_MightyMallet].quantity.countText.text);
        }

        // Job 4: no stock: the no-power-up warning pauses the machine (the delegate then refuses), closing it resumes
        [Fact]
        public void APowerupWithNoStock_ShowsTheNoPowerupWarning_AndThePauseLastsUntilItCloses()
        {
            Load();
            // Zero Gravity stock is set to 0 before the game starts.
            h.Get<PowerupManager>().SetPowerup(PowerupType.AW_ZeroGravity, 0);
            StartRound1();
            // The first callback runs while the warning is up and checks the pause; the second
            // waits for the machine to start again with 3 poppers up.
            h.LeaveTheNoPowerupWarning(noPowerups, PowerupType.AW_ZeroGravity, () =>
            {
                UsePowerup(PowerupType.AW_ZeroGravity);
                Engine.Step();
                Assert.True(GameHolder.Shown(noPowerups.powerupShopItemInfoModal));
                Assert.Equal("Zero Gravity", noPowerups.noPowerupsWarningModal.powerupName.text);
                Assert.Equal((true, 0, 0), (machine.IsPaused, Up.Count, h.Save.GetStat("Powerup_Used")));
            }, () => Assert.True(Engine.RunUntil(() => machine.IsStarted && Up.Count == 3, 4f)));
        }

        // Job 4: zero gravity
        [Fact]
        public void ZeroGravity_FloatsThePoppers_AndHoldsTheRoundUntilTheAliensAreHit()
        {
            Load();
            StartRound1();
            // Resting height of a raised popper, for comparison.
            float down = Up[0].transform.localPosition.y;
            UsePowerup(PowerupType.AW_ZeroGravity);
            // Poppers float more than 0.4 above that height.
            Assert.True(Up[0].transform.localPosition.y > down + 0.4f);
            Assert.NotNull(GameObject.Find("gravity_particles(Clone)"));
            // Even 4 s, twice the 2 s round, does not end round 1 while aliens are still up.
            Engine.Run(4f);
            Assert.Equal((1, 3), (rounds.Round, Up.Count));

            foreach (Popper p in Aliens) Tap(p);
            Assert.True(Engine.RunUntil(() => !machine.powerupHandler.IsPowerupActivated(PowerupType.AW_ZeroGravity), 1.5f));
            Assert.Null(GameObject.Find("gravity_particles(Clone)"));
            Assert.True(Engine.RunUntil(() => rounds.Round == 2, 4f));
            // No life lost and both aliens scored: 20.
            Assert.Equal((3, 20), (Lives, game.GetScore()));
        }

        // Job 5 and the slip: the score reaches the AW leaderboard
        [Fact]
        public void GameOver_ReportsTheScore_ContinueRepeatsTheRound_AndDecliningResetsTheGame()
        {
            // A bonus only every 10 rounds keeps round 2 a normal round.
            Load(bonus: 10);
            StartRound1();
            Tap(Aliens[0]);
            Assert.True(Engine.RunUntil(() => machine.IsStopped, 8f));
            Assert.Equal((LeaderboardReporter.AW_Leaderboard, 10L), Social.ReportedScores.Last());

            // Continuing costs 5 more coins (15 − 5 = 10) and resumes at round 2 with full lives
            // and the score kept.
            game.continueHandler.Continue();
            Assert.Equal(10, Coins);
            Assert.True(Engine.RunUntil(() => machine.IsStarted && Up.Count == 3, 4f));
            Assert.Equal((2, 3, 10, 1), (rounds.Round, Lives, game.GetScore(), game.continueHandler.ContinueCount));

            Assert.True(Engine.RunUntil(() => machine.IsStopped, 8f));
            // Declining resets round and score and shows the start panel again.
            game.continueHandler.Decline();
            Assert.Equal((0, 0, true), (rounds.Round, game.GetScore(), game.startPanel.gameObject.activeSelf));
        }

        // Job 5: beating round 50 with no power-up and no continue
        [Fact]
        public void BeatingRound50_Clean_SetsTheStat()
        {
            // Empty 0.04 s rounds with no aliens pass quickly and cost no lives.
            Load(aliens: 0, duration: 0.04f, bonus: 100, popTime: 0.04f);
            StartRound1();
            // The stat is still 0 at round 50 and is set only when round 51 begins.
            Assert.True(Engine.RunUntil(() => rounds.Round == 50, 30f));
            Assert.Equal(0, h.Save.GetStat("AW_Level_50_Clean"));
            Assert.True(Engine.RunUntil(() => rounds.Round == 51, 1f));
            Assert.Equal(1, h.Save.GetStat("AW_Level_50_Clean"));
        }

        // Job 6
        [Fact]
        public void TheShopOrAnAppPause_PausesTheMachine_TakesBackTheRoundsPoints_AndClosingResumes()
        {
            Load();
            StartRound1();
            Tap(Aliens[0]);
            // Opening the shop pauses the machine, lowers the poppers and takes back the round's
            // 10 points; 5 s later round 1 still has not moved on.
            game.LoadShop();
            Engine.Run(5f);
            Assert.Equal((true, 0, 0, 1), (machine.IsPaused, game.GetScore(), Up.Count, rounds.Round));
            h.Get<GameManager>().UnloadShop();
            Assert.True(Engine.RunUntil(() => machine.IsStarted && Up.Count == 3, 4f));
            // Round 1 restarts with full lives, and coins stay at 15.
            Assert.Equal((1, 3, 15), (rounds.Round, Lives, Coins));

            Tap(Aliens[0]);
            // An app pause likewise takes back the round's points until it ends.
            Engine.Pause(true);
            Assert.Equal((true, 0), (machine.IsPaused, game.GetScore()));
            Engine.Pause(false);
            Assert.True(Engine.RunUntil(() => machine.IsStarted && Up.Count == 3, 4f));
        }
    }
}
