/*
 * Tests the Hoop Hero mini-game on a scene built by hand over the GameHolder: a HoopGameManager
 * wired to its machine, hoop, balls, detector, power-ups, continue panel, flick input and
 * despawner. Build gives the holder the no-coins and no-power-up warnings, then fixes the coin
 * balance and one of each Hoop Hero power-up. It then builds the scene with three levels. Scoring
 * and landing are driven by sending the trigger and collision messages directly, and touches are
 * fed through Input in world units converted by Touch. Time moves only through Engine.Run and
 * Step, and the 3-second runs after each start or resume cover the countdown.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Lanretor.Util;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace PocketArcade.Tests
{
    /// <summary>Issue 7: Hoop Hero, on its scene as the engine would load it over the preload holder.</summary>
    public class HoopHeroTests : EngineTest
    {
        /// <summary>
        /// Hoop bundles the holder and scene components so tests reach them by name; Coins and Save
        /// read through the holder.
        /// </summary>
        class Hoop
        {
            public GameHolder h;
            public HoopGameManager game;
            public HoopMachine machine;
            public HoopManager hoop;
            public BallManager balls;
            public BallDetector detector;
            public PowerUpManager powerups;
            public HoopContinuePanel panel;
            public FlickDetector flick;
            public Despawner despawner;
            public NoCoinsWarningModal noCoins;
            public NoPowerUpWarningModalGroup noPowerups;
            public CoinManager Coins { get { return h.Get<CoinManager>(); } }
            public PlayerData Save { get { return h.Save; } }
            /// <summary>
            /// Finds the scene's power-up button of a type; First throws if there is none.
            /// </summary>
            public HoopPowerUp Powerup(PowerupType type) { return game.powerups.First(p => p.powerupType == type); }

            /// <summary>
            /// Start runs the 3-second countdown and requires the machine to be running after it.
            /// </summary>
            public void Start() { game.StartGame(); Engine.Run(3f); Assert.True(machine.IsStarted); }
            /// <summary>
            /// Score marks the ball thrown before sending OnTriggerEnter to the detector;
            /// RequireReceiver makes the call fail if nothing handles the message.
            /// </summary>
            public void Score(Ball ball) { ball.IsThrown = true; detector.gameObject.SendMessage("OnTriggerEnter", ball.GetComponent<Collider>(), SendMessageOptions.RequireReceiver); }
            /// <summary>
            /// Land hands the despawner a collision with the ball's collider, as if the ball had
            /// hit the floor.
            /// </summary>
            public void Land(Ball ball) { despawner.gameObject.SendMessage("OnCollisionEnter", new Collision(ball.GetComponent<Collider>()), SendMessageOptions.RequireReceiver); }
        }

        static LevelData Level(string hoopType, bool bonus = false)
        {
            // Every level has a 10 s round, a target of 4 and hoop speed 10; prizeChance 1 lets
            // the Rounds test collect a prize from one bonus score.
            return new LevelData { roundTime = 10, scoreToAdvance = 4, hoopType = hoopType, hoopSpeed = 10, hasBonusRound = bonus, prizeChance = 1 };
        }

        static GameObject BallPrefab(string name, BallType type)
        {
            // A prefab with a rigidbody, collider and Ball of the given type; its effect child
            // starts inactive and turns on for a combo ball.
            return Engine.Prefab(name, go =>
            {
                go.AddComponent<Rigidbody>();
                go.AddComponent<Collider>();
                Ball ball = go.AddComponent<Ball>();
                ball.type = type;
                ball.effect = new GameObject("Effect");
                ball.effect.transform.SetParent(go.transform);
                ball.effect.SetActive(false);
            });
        }

        /// <summary>The holder with the two warnings, then the Hoop Hero scene; levels: 1 "1LR" with a bonus round, 2 "Randomized", 3 "Static".</summary>
        static Hoop Build(int coins = 20)
        {
            var s = new Hoop();
            s.h = GameHolder.Build(more =>
            {
                var group = more.Group<NoCoinsWarningModalGroup>(ModalGroupType.NoCoinsWarning);
                s.noCoins = group.noCoinsWarningModal = GameHolder.Modal<NoCoinsWarningModal>(group);
                s.noPowerups = more.NoPowerupWarning();
                more.Get<ShopManager>().shopItemData.powerupList = new List<ShopItem> { GameHolder.PowerupItem(PowerupType.HH_BigHoop) };
                more.go.AddComponent<PAUtils>();
                more.Get<SoundManager>().sounds.Add(new GameSound { key = "hh_crowd_cheer", clip = new AudioClip() });
            });
            // Spending the whole balance first makes it exactly coins, whatever start-up granted.
            s.Coins.UseCoin(s.Coins.Coins);
            s.Coins.AddCoin(coins);
            foreach (PowerupType type in new[] { PowerupType.HH_DoublePoint, PowerupType.HH_BigHoop, PowerupType.HH_TimeBonus })
                s.h.Get<PowerupManager>().SetPowerup(type, 1);
            // Touch's pixel conversion assumes this 1000 x 1000 screen.
            Screen.width = Screen.height = 1000;
            // The shop loads as an empty scene so LoadShop has something to load.
            Engine.RegisterScene("_Shop", () => { });

            GameObject regular = BallPrefab("Ball", BallType.Regular), time = BallPrefab("TimeBall", BallType.Time);
            Engine.Build(() =>
            {
                var root = new GameObject("HoopHero");
                Text Label(string name) { return GameHolder.Child<Text>(root, name); }
                // At places a named transform under the scene root at a world position.
                Transform At(string name, float x, float y, float z = 0f) { var t = new GameObject(name).transform; t.SetParent(root.transform); t.position = new Vector3(x, y, z); return t; }

                var camera = GameHolder.Child<Camera>(root, "Camera");
                camera.gameObject.tag = "MainCamera";
                camera.orthographic = true;
                camera.transform.position = new Vector3(0, 0, -10);

                var game = s.game = root.AddComponent<HoopGameManager>();
                var machine = s.machine = game.machine = GameHolder.Child<HoopMachine>(root);
                // -20 becomes Physics.gravity.y once the machine starts; declining or leaving
                // restores -9.81.
                machine.gravityCoeff = -20f;
                game.hoopLevelData = ScriptableObject.CreateInstance<HoopLevelData>();
                game.hoopLevelData.levelData = new List<LevelData> { Level("1LR", true), Level("Randomized"), Level("Static") };

                var moves = ScriptableObject.CreateInstance<MovementList>();
                // hoopPatterns is private, so reflection sets it; only 1LR and Static have
                // entries, Randomized has none of its own.
                typeof(MovementList).GetField("hoopPatterns", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(moves,
                    new List<HoopMovement> { new HoopMovement { key = "1LR", code = "02" }, new HoopMovement { key = "Static", code = "1" } });
                var bonus = game.bonusManager = GameHolder.Child<BonusManager>(root);
                var hoop = s.hoop = game.hoopManager = GameHolder.Child<HoopManager>(root);
                hoop.machine = machine; hoop.gameManager = game; hoop.bonusManager = bonus; hoop.moveList = moves;
                hoop.hoop = At("Hoop", 0, 3, 5);
                hoop.ringAnim = hoop.hoop.gameObject.AddComponent<Animator>();

                var balls = s.balls = game.ballManager = GameHolder.Child<BallManager>(root);
                balls.regularBall = regular.GetComponent<Ball>();
                balls.timeBall = time.GetComponent<Ball>();
                // Five spawn points at x -2 to 2 along y -4, so balls[i] starts at x i - 2, e.g.
                // balls[3] at x 1.
                balls.spawnPoints = Enumerable.Range(-2, 5).Select(x => At("Spawn", x, -4)).ToArray();
                balls.bonusManager = bonus;
                // One prize key, the one a bonus-round score collects.
                bonus.gameManager = game; bonus.ballManager = balls; bonus.prizes = new[] { "hh_prize" };
                var detector = s.detector = game.detector = GameHolder.Child<BallDetector>(root);
                detector.gameManager = game; detector.bonusManager = bonus;

                var powerups = s.powerups = game.powerUpManager = GameHolder.Child<PowerUpManager>(root);
                // timeValue 5 is what a time ball adds to the timer, as the Despawner test sees.
                powerups.gameManager = game; powerups.timeValue = 5;
                game.powerups = new[] { PowerupType.HH_DoublePoint, PowerupType.HH_BigHoop, PowerupType.HH_TimeBonus }.Select(type =>
                {
                    var p = GameHolder.Child<HoopPowerUp>(root, type.ToString());
                    p.powerupType = type;
                    // Double points cools down for 2 s, the others for 30 s, so only double points
                    // can be used again within the Powerups test.
                    p.gameObject.AddComponent<Cooldown>().cooldownTime = type == PowerupType.HH_DoublePoint ? 2f : 30f;
                    p.quantity = GameHolder.Child<Quantity>(p.gameObject);
                    p.quantity.countText = GameHolder.Child<Text>(p.gameObject);
                    // Each button's use and end events route to PowerUpManager.Activate and
                    // Deactivate for that button.
                    p.OnUsePowerupEvent = new HoopPowerUp.WhackamolePowerupEvent();
                    p.OnUsePowerupEvent.AddListener(() => powerups.Activate(p));
                    p.OnEndPowerupDurationEvent = new HoopPowerUp.WhackamolePowerupEvent();
                    p.OnEndPowerupDurationEvent.AddListener(() => powerups.Deactivate(p));
                    return p;
                }).ToArray();
                // The power-up menu's button must be disabled after Decline.
                game.powerupBtn = GameHolder.Child<PowerupMenu>(root);
                game.powerupBtn.button = GameHolder.Child<Button>(root);
                game.powerupBtn.menu = new GameObject("PowerupList");

                var cont = game.continueHandler = GameHolder.Child<ContinueHandler>(root);
                cont.continuePanel = new GameObject("ContinuePanel");
                cont.continuePanel.transform.SetParent(root.transform);
                var panel = s.panel = cont.continuePanel.AddComponent<HoopContinuePanel>();
                panel.continueHandler = cont; panel.gameManager = game;
                panel.highScoreText = GameHolder.Child<Text>(cont.continuePanel);
                panel.levelText = GameHolder.Child<Text>(cont.continuePanel);
                // The continue panel starts hidden; game over shows it.
                cont.continuePanel.SetActive(false);

                game.startPanel = GameHolder.Child<StartPanel>(root);
                game.startPanel.highScoreStat = "HH_Max_Score";
                game.startPanel.highScoreText = Label("HighScore");
                game.coinPanel = GameHolder.Child<CoinPanel>(root);
                game.coinPanel.coinText = Label("Coins");
                game.scoreText = Label("Score"); game.timerText = Label("Timer"); game.announcer = Label("Announcer");
                game.levelText = Label("Level"); game.targetNextText = Label("Target"); game.roundScoreText = Label("RoundScore");
                game.roundScoreLabel = Label("RoundLabel"); game.highScoreText = Label("HighScore");
                game.countDownHolder = new GameObject("Countdown");
                game.countdownImages = Enumerable.Range(1, 3).Select(i => new GameObject("Count" + i)).ToArray();
                game.startBtn = new GameObject("Start");

                var flick = s.flick = GameHolder.Child<FlickDetector>(root);
                flick.ballManager = balls; flick.machine = machine; flick.detector = detector;
                flick.hud = GameHolder.Child<Canvas>(root, "HUD");
                flick.hud.planeDistance = 9f;
                // Flick limits in world units: a held ball stays between y -4.5 and -2, and the
                // target sits at the hoop's position (0, 3, 5).
                flick.topLimit = At("Top", 0, -2); flick.bottomLimit = At("Bottom", 0, -4.5f);
                flick.leftLimit = At("Left", -4, 0); flick.rightLimit = At("Right", 4, 0);
                flick.leftXLimit = At("LeftX", -3, 0); flick.rightXLimit = At("RightX", 3, 0);
                flick.target = At("Target", 0, 3, 5);
                flick.maxTime = 0.5f; flick.minDistance = 1f; flick.holdDelay = 0.05f; flick.moveSpeed = 50f;

                s.despawner = GameHolder.Child<Despawner>(root);
                s.despawner.ballManager = balls; s.despawner.detector = detector; s.despawner.point = At("Drop", 0, -4);
            });
            // One step so the scene's start-up runs before a test drives it.
            Engine.Step();
            return s;
        }

        /// <summary>
        /// e.g. world (1.2, -4) becomes pixel (620, 100).
        /// </summary>
        static Touch Touch(TouchPhase phase, float x, float y)
        {
            // the orthographic camera sees x and y from -5 to 5 on the 1000 x 1000 screen
            return new Touch { fingerId = 0, phase = phase, position = new Vector2((x + 5f) * 100f, (y + 5f) * 100f) };
        }

        [Fact]
        public void StartGame_RefusesWithoutTheCost_ElseTakesItCountsDownAndStartsWithTheRoundsBalls()
        {
            var s = Build(coins: 4);
            // With 4 coins the start is refused: the no-coins warning shows and no coin is taken.
            s.game.StartGame();
            Engine.Run(3f);
            Assert.True(GameHolder.Shown(s.noCoins));
            s.noCoins.Close();       // closing the warning starts nothing
            Engine.Run(3f);
            Assert.Equal((4, false, true, 0), (s.Coins.Coins, s.machine.IsStarted, s.game.startBtn.activeSelf, s.balls.balls.Count));

            // 10 coins less the cost of 5 leave 5, shown on the coin panel at once, while the
            // machine waits out the countdown.
            s.Coins.AddCoin(6);
            s.game.StartGame();
            Assert.Equal((5, "5", false), (s.Coins.Coins, s.game.coinPanel.coinText.text, s.machine.IsStarted));
            Engine.Run(3f);
            Assert.True(s.machine.IsStarted);
            // After the countdown: level 1, five balls, one recorded play, and gravity taken from
            // gravityCoeff.
            Assert.Equal((1, 5, 1), (s.game.Level, s.balls.balls.Count, s.Save.GetStat("HH_Play")));
            Assert.Equal(-20f, Physics.gravity.y);
        }

        [Fact]
        public void Rounds_ReachingTheTargetPlaysTheBonusRoundThenLevelsUp_AndMissingItEndsTheGame()
        {
            var s = Build();
            s.Start();
            Engine.Run(1f);
            // One second into a 10 s round the timer lies between 8 and 10.
            Assert.True(s.game.timer < 10f && s.game.timer > 8f);
            s.Score(s.balls.balls[0]);
            s.Score(s.balls.balls[1]);
            // Two scores of 2 points each meet level 1's target of 4.
            Assert.Equal((4, 4), (s.game.RoundScore, s.game.GameScore));

            Engine.Run(9.1f);        // the round ends on target: level 1's bonus round counts down with its 3 balls
            // Max score 4 and max level 1 are saved when the round ends.
            Assert.Equal((4, 1), (s.Save.GetStat("HH_Max_Score"), s.Save.GetStat("HH_Max_Level")));
            Engine.Run(3f);
            Assert.Equal(3, s.balls.balls.Count);
            Assert.Equal("Static", s.hoop.HoopType);
            s.Score(s.balls.balls[0]);
            // With prizeChance 1 the first bonus score collects the only prize key.
            Assert.Equal("hh_prize", s.Save.CollectedPrizes.Single().Key);
            // Landing removes a ball from balls, so the loop walks a copy.
            foreach (Ball ball in s.balls.balls.ToList())
                s.Land(ball);
            Engine.Step(2);          // its balls spent, the game levels up and counts down the next round
            // Level 2 starts with round score 0 and a full 10 s timer.
            Assert.Equal((2, 0, 10f), (s.game.Level, s.game.RoundScore, s.game.timer));
            Engine.Run(3f);
            Assert.True(s.machine.IsStarted);
            Assert.Equal(5, s.balls.balls.Count);

            Engine.Run(10.1f);       // nothing scored: game over
            Assert.False(s.machine.IsStarted);
            Assert.True(s.panel.gameObject.activeSelf);
            Assert.Equal(2, s.Save.GetStat("HH_Max_Level"));
            s.game.continueHandler.Decline();        // a shop closed after the game resumes nothing
            s.game.LoadShop();
            s.h.Get<GameManager>().UnloadShop();
            Engine.Run(3f);
            Assert.False(s.machine.IsStarted || s.panel.gameObject.activeSelf);
        }

        [Fact]
        public void HoopMovement_FollowsThePatternAtTheLevelsSpeed_WaitsOnDelays_PicksSeenPatternsWhenRandomized_StaysWhenStatic()
        {
            var s = Build();
            Transform hoop = s.hoop.hoop;
            s.Start();                                   // started 0.3 s ago
            Engine.Run(0.3f);
            Assert.Equal(3.2f, hoop.localPosition.x);    // Left at 10 per second, then the "1" of "1LR" waits a second
            Engine.Run(0.5f);
            Assert.Equal(3.2f, hoop.localPosition.x);
            Engine.Run(0.5f);
            Assert.True(hoop.localPosition.x < 3.2f && hoop.localPosition.x > -3.2f);
            Engine.Run(0.6f);
            Assert.Equal(-3.2f, hoop.localPosition.x);

            // Level 2 is Randomized and reuses the only pattern seen so far, 1LR.
            s.game.LevelUp();
            s.machine.StartGame();
            Assert.Equal("1LR", s.hoop.HoopType);
            s.game.LevelUp();
            s.machine.StartGame();
            Engine.Run(1f);
            // Level 3 is Static, and the hoop stays where it stopped, x -3.2.
            Assert.Equal(("Static", -3.2f), (s.hoop.HoopType, hoop.localPosition.x));
            s.game.LevelUp();
            Assert.Equal(1, s.game.Level);               // back to 1 after the last level
            s.hoop.ResetMoveList();
            s.game.LevelUp();
            s.machine.StartGame();                       // randomized with no pattern seen yet: it still starts
            Assert.True(s.machine.IsStarted);
        }

        [Fact]
        public void Flick_HoldsTheNearestFreeBallWithinTheLimits_ShootsAQuickUpwardFlickTowardsItsX_AndAComboBallScoresThree()
        {
            var s = Build();
            s.Start();
            Ball ball = s.balls.balls[3];                // at x 1
            // A touch at (1.2, -4) holds the nearest free ball, the one spawned at x 1.
            Input.SetTouches(Touch(TouchPhase.Began, 1.2f, -4f));
            Engine.Step();
            Assert.True(ball.IsHeld);
            Input.SetTouches(Touch(TouchPhase.Moved, 1f, 4f));
            Engine.Run(0.3f);
            // Dragging to y 4 keeps the held ball at the top limit, y -2.
            Assert.Equal(-2f, ball.transform.position.y, 3);  // held under the top limit
            // Releasing at (2, 4.9) within 0.3 s is a quick upward flick, so the ball moves up,
            // right towards x 2 and forward towards the hoop.
            Input.SetTouches(Touch(TouchPhase.Ended, 2f, 4.9f));
            Engine.Step();
            Input.SetTouches();
            Assert.True(ball.IsThrown && !ball.IsHeld);
            Vector3 velocity = ball.GetComponent<Rigidbody>().velocity;
            Assert.True(velocity.y > 0 && velocity.x > 0 && velocity.z > 0);

            Ball dropped = s.balls.balls[0];                // a downward flick drops the ball
            Input.SetTouches(Touch(TouchPhase.Began, -2f, -4f));
            Engine.Step();
            Input.SetTouches(Touch(TouchPhase.Ended, -2f, -4.4f));
            Engine.Step();
            Input.SetTouches();
            Assert.False(dropped.IsThrown || dropped.IsHeld);

            // Three scores in a row start a combo streak; the next ball held shows its effect, and
            // scoring it adds 3 to the 6 from three regular balls, giving 9.
            s.Score(ball); s.Score(s.balls.balls[1]); s.Score(s.balls.balls[2]);
            Assert.True(s.detector.IsComboStreak);
            Input.SetTouches(Touch(TouchPhase.Began, 2f, -4f));
            Engine.Step();
            Input.SetTouches();
            Ball combo = s.balls.balls[4];
            Assert.True(combo.IsHeld && combo.effect.activeSelf);
            s.Score(combo);
            Assert.Equal(9, s.game.RoundScore);
        }

        [Fact]
        public void Despawner_RemovesALandedBall_BreaksTheStreakForAnUnscoredOne_AndSpawnsTimeBallsWhileAnyRemain()
        {
            var s = Build();
            // With comboCount 1 a single score starts a streak.
            s.detector.comboCount = 1;
            s.Start();
            Ball scored = s.balls.balls[0], missed = s.balls.balls[1];
            s.Score(scored);
            s.Land(scored);
            Assert.True(s.detector.IsComboStreak);
            Assert.DoesNotContain(scored, s.balls.balls);
            // The landed ball is replaced by a regular one, keeping five.
            Assert.Equal((5, BallType.Regular), (s.balls.balls.Count, s.balls.balls.Last().type));

            // After TimeBall, the missed ball's replacement is a time ball, with two more left to
            // spawn.
            s.game.TimeBall();
            s.Land(missed);
            Engine.Step();
            Assert.False(s.detector.IsComboStreak);
            // The missed ball is destroyed by the next step; Unity's == reports a destroyed object
            // as null.
            Assert.True(missed == null);
            Assert.Equal((5, BallType.Time, 2), (s.balls.balls.Count, s.balls.balls.Last().type, s.balls.remainToSpawn));
            float timer = s.game.timer;
            s.Score(s.balls.balls.Last());
            // Scoring a time ball adds timeValue, 5 s, to the timer.
            Assert.Equal(timer + 5f, s.game.timer, 1);
        }

        [Fact]
        public void Powerups_UseStockAndCooldown_DoublePointsBigHoopAndTimeBall_EndWithCooldownOrRound_NoStockWarns()
        {
            var s = Build();
            s.Start();
            // With no big-hoop stock, each use shows the warning; after each way out the round
            // must resume having lost at most 0.2 s of its timer.
            s.h.Get<PowerupManager>().SetPowerup(PowerupType.HH_BigHoop, 0);
            float timer = 0f;        // every way out of the no-stock warning resumes the round where it was
            s.h.LeaveTheNoPowerupWarning(s.noPowerups, PowerupType.HH_BigHoop, () => { timer = s.game.timer; s.powerups.UsePowerup(s.Powerup(PowerupType.HH_BigHoop)); },
                () => { Engine.Run(2.8f); Assert.True(s.machine.IsStarted); Assert.InRange(timer - s.game.timer, 0f, 0.2f); });
            s.h.Get<PowerupManager>().SetPowerup(PowerupType.HH_BigHoop, 1);
            s.powerups.UsePowerup(s.Powerup(PowerupType.HH_DoublePoint));
            s.powerups.UsePowerup(s.Powerup(PowerupType.HH_BigHoop));
            s.powerups.UsePowerup(s.Powerup(PowerupType.HH_TimeBonus));
            // Three uses: double points stock falls to 0, Powerup_Used counts 3, and each type's
            // own stat counts 1.
            Assert.Equal((0, 3, 1, 1), (s.h.Get<PowerupManager>().GetCount(PowerupType.HH_DoublePoint), s.Save.GetStat("Powerup_Used"),
                s.Save.GetStat("HH_DoubleScore_Used"), s.Save.GetStat("HH_BigHoop_Used")));
            // Big hoop sets the ring's bighoop flag, and the time bonus queues 3 time balls.
            Assert.Equal((true, 3), (s.hoop.ringAnim.GetBool("bighoop"), s.balls.remainToSpawn));
            // Under double points AddScore(2) adds 4.
            s.game.AddScore(2);
            Assert.Equal(4, s.game.RoundScore);

            s.h.Get<PowerupManager>().AddPowerup(PowerupType.HH_DoublePoint, 1);
            s.powerups.UsePowerup(s.Powerup(PowerupType.HH_DoublePoint));   // on cooldown: not used again
            Assert.Equal(1, s.h.Get<PowerupManager>().GetCount(PowerupType.HH_DoublePoint));
            // 2.1 s later double points no longer applies: AddScore(2) adds just 2, giving 6.
            Engine.Run(2.1f);
            s.game.AddScore(2);
            Assert.Equal(6, s.game.RoundScore);

            Engine.Run(8f);          // the round ends: big hoop is reset
            Assert.False(s.hoop.ringAnim.GetBool("bighoop"));
            Assert.False(s.powerups.IsPowerupActivated(PowerupType.HH_BigHoop));

            int used = s.Save.GetStat("Powerup_Used");
            s.powerups.UsePowerup(s.Powerup(PowerupType.HH_BigHoop));
            // Big hoop's stock is back to 0, so this use shows its info modal and pauses the
            // machine.
            Assert.True(GameHolder.Shown(s.noPowerups.powerupShopItemInfoModal));
            Assert.True(s.machine.IsPaused);
            Assert.Equal((used, 1), (s.Save.GetStat("Powerup_Used"), s.Save.GetStat("HH_BigHoop_Used")));   // a refused use counts nothing
        }

        [Fact]
        public void GameOver_ReportsTheScore_OffersTheContinue_WhichTakesItsCostOrWarns_AndDecliningStopsTheMachine()
        {
            // The local user signs in before the game so the game-over score report can be
            // checked.
            Social.localUser.Authenticate(null);
            var s = Build(coins: 7);
            // The saved max of 12 exceeds this game's 0, so 12 is reported and shown on the panel.
            s.Save.SetStat("HH_Max_Score", 12);
            s.Start();
            // Nothing scored in the 10 s round: game over.
            Engine.Run(10.1f);
            Assert.Equal((LeaderboardReporter.HH_Leaderboard, 12L), Social.ReportedScores.Last());
            Assert.Equal(("12", "Round 1"), (s.panel.highScoreText.text, s.panel.levelText.text));

            s.game.continueHandler.Continue();       // 2 coins left, the continue costs 5
            Assert.True(GameHolder.Shown(s.noCoins));
            Assert.True(s.panel.gameObject.activeSelf);
            s.noCoins.Close();                       // closing the warning neither replays nor reports again
            Engine.Run(3.5f);
            Assert.Equal((false, 1), (s.machine.IsStarted, Social.ReportedScores.Count));
            s.Coins.AddCoin(3);
            s.game.continueHandler.Continue();
            // The 5-coin continue takes the balance from 5 to 0, counts one continue and hides the
            // panel.
            Assert.Equal((0, 1, false), (s.Coins.Coins, s.game.continueHandler.ContinueCount, s.panel.gameObject.activeSelf));
            Assert.Equal(10f, s.game.timer);         // the round again, after the countdown
            Engine.Run(3f);
            Assert.True(s.machine.IsStarted);

            Engine.Run(10.1f);
            s.game.continueHandler.Decline();
            // Declining stops the machine, brings back the start button, restores gravity to -9.81
            // and disables the power-up button.
            Assert.Equal((HoopState.Stopped, true, -9.81f), (s.machine.MachineState, s.game.startBtn.activeSelf, Physics.gravity.y));
            Assert.False(s.game.powerupBtn.button.interactable);
        }

        [Fact]
        public void Pause_TheShopOrTheAppPausesTheMachine_ClosingResumesAfterACountdown_AndBackToMenuSavesAndLeaves()
        {
            var s = Build();
            s.Start();
            s.game.LoadShop();
            // The shop pauses the machine and freezes the timer; unloading it resumes after the 3
            // s countdown.
            Assert.True(s.machine.IsPaused);
            float timer = s.game.timer;
            Engine.Run(1f);
            Assert.Equal(timer, s.game.timer);
            s.h.Get<GameManager>().UnloadShop();
            Engine.Run(3f);
            Assert.True(s.machine.IsStarted);

            // Pausing the application also pauses the machine; resuming takes the same countdown.
            Engine.Pause(true);
            Assert.True(s.machine.IsPaused);
            Engine.Pause(false);
            Engine.Run(3f);
            Assert.True(s.machine.IsStarted);

            bool exited = false, changing = false;
            EventManager.Instance.AddListener<OnExitGameMachineEvent>(e => exited = true);
            EventManager.Instance.AddListener<OnChangeSceneStartEvent>(e => changing = true);
            s.h.Get<ModalManager>().ShowModal(ModalGroupType.NoCoinsWarning);
            GameHolder.Back(); // the press that closes the warning leaves the machine
            Assert.False(GameHolder.Shown(s.noCoins) || exited);
            // With nothing shown, a second back press exits the machine, starts a scene change,
            // restores gravity and logs the machine-use analytics event.
            GameHolder.Back();
            Assert.True(exited && changing);
            Assert.Equal(-9.81f, Physics.gravity.y);
            Assert.Contains(Analytics.Events, e => e.name == "event_machine_use");
        }
    }
}
