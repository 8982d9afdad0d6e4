/*
 * Play-through tests for the two claw crane machines, run against a machine hierarchy assembled in
 * code. Build loads the machine's scene entry, adds coins and lets a callback edit save data
 * before the machine objects exist, so the spawner and input managers start from that state. The
 * button helpers press and release the crane button. That moves a play through the forward, right
 * and grab stages, which the button's sprites show. RunGrab steps time until the claw has visited
 * the drop marker and come back to the start, and prizes are collected by sending OnTriggerEnter
 * to the collector directly.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace PocketArcade.Tests
{
    /// <summary>Issue 9: the claw cranes, UFO Catcher and Octo Claw.</summary>
    public class CraneTests : EngineTest
    {
        /// <summary>
        /// Prize objects use this layer, and Build names it Prize.
        /// </summary>
        const int PrizeLayer = 8;
        GameHolder h;
        CraneManager manager;
        PhysicsClawMotorFaked claw;
        CraneButton button;
        /// <summary>
        /// The button's sprites in stage order: forward move, right move, grab.
        /// </summary>
        Sprite[] sprites = { new Sprite { name = "Forward" }, new Sprite { name = "Right" }, new Sprite { name = "Grab" } };
        CraneItem prefab;

        /// <summary>
        /// The object is parented before it is positioned, so position stays the world position
        /// whatever the parent. A Transform request returns the object's own transform, because a
        /// GameObject already has one and cannot take a second.
        /// </summary>
        static T Add<T>(string name, Vector3 position, Transform parent = null) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent);
            go.transform.position = position;
            return typeof(T) == typeof(Transform) ? (T)(Component)go.transform : go.AddComponent<T>();
        }

        /// <summary>
        /// Builds a prize the spawner can track: keyed, on the prize layer, with a collider for the
        /// collector's trigger and one material on its renderer.
        /// </summary>
        static CraneItem Prize(string key, Vector3 position, Transform parent)
        {
            CraneItem item = Add<CraneItem>(key, position, parent);
            item.key = key;
            item.gameObject.layer = PrizeLayer;
            item.gameObject.AddComponent<Collider>();
            item.gameObject.AddComponent<MeshRenderer>().materials = new[] { new Material((Shader)null) };
            return item;
        }

        /// <summary>The holder (once), then a machine scene as the engine loads it: the claw over a 4 x 4 floor at y 0.5, starting at
        /// (0, 5, 0), dropping at (-1, 5, 0); one prize (the duck) at (2, 0.5, 2), or the given ones.</summary>
        void Build(bool octo = false, int coins = 1, Action<PlayerData> save = null, params Vector3[] prizes)
        {
            LayerMask.SetLayerName(PrizeLayer, "Prize");
            // xUnit makes a fresh class instance for each test, so the holder is reused only
            // across Build calls within one test, which keeps save data between those calls.
            h = h ?? GameHolder.Build(more =>
            {
                var group = more.Group<NoCoinsWarningModalGroup>(ModalGroupType.NoCoinsWarning);
                group.noCoinsWarningModal = GameHolder.Modal<NoCoinsWarningModal>(group);
                foreach (GameMachine m in new[] { GameMachine.UFOCatcher, GameMachine.OctoClaw })
                    more.Get<GameManager>().gameSceneList.Add(new GameScene { key = m.ToString(), gameMachine = m });
            });
            // Scene entries are keyed by the machine's enum name, and the entry for the requested
            // machine is loaded before the machine objects are built.
            h.Get<GameManager>().LoadScene((octo ? GameMachine.OctoClaw : GameMachine.UFOCatcher).ToString());
            h.Get<CoinManager>().AddCoin(coins);
            // The save callback runs before the machine is built, so items written here are the
            // ones the spawner restores.
            save?.Invoke(h.Save);
            // The duck prefab is what the spawner instantiates for saved items keyed duck.
            prefab = Engine.Prefab("duck", go => { go.layer = PrizeLayer; go.AddComponent<Collider>(); go.AddComponent<CraneItem>().key = "duck"; }).GetComponent<CraneItem>();
            Engine.Build(() =>
            {
                var root = new GameObject("Machine");
                manager = octo ? root.AddComponent<RoundCraneManager>() : root.AddComponent<CraneManager>();
                claw = Add<PhysicsClawMotorFaked>("Claw", Vector3.zero, root.transform);
                var arm = claw.armObj = new GameObject("Arm");
                arm.transform.position = new Vector3(0, 5, 0);
                // The claw centre sits 0.5 below the arm and the finger sits 1 below it. Both are
                // parented to the arm, so they move with it.
                claw.clawCenter = Add<Transform>("Center", new Vector3(0, 4.5f, 0), arm.transform);
                claw.rayStart = claw.clawCenter;
                claw.startMarker = Add<Transform>("Start", new Vector3(0, 5, 0));
                claw.dropMarker = Add<Transform>("Drop", new Vector3(-1, 5, 0));
                claw.minBounds = Add<Transform>("Min", new Vector3(0, 0, 0));
                claw.maxBounds = Add<Transform>("Max", new Vector3(4, 0, 4));
                claw.minHeight = Add<Transform>("Floor", new Vector3(0, 0.5f, 0));
                claw.maxHeight = claw.startMarker;
                Collider finger = Add<Collider>("Finger", new Vector3(0, 4, 0), arm.transform);
                finger.gameObject.AddComponent<CollisionForwarder>();
                claw.grabColliders = new List<Collider> { finger };
                claw.clawHinges = new[] { finger.gameObject.AddComponent<HingeJoint>() };
                claw.movingAudio = arm.AddComponent<AudioSource>();
                claw.grabAudio = claw.magnetAudio = claw.openAudio = claw.laserAudio = claw.movingAudio;
                // A linear curve with slope 1 from (0, 0) to (1, 1), used for both rising and
                // lowering.
                claw.upCurve = claw.downCurve = new AnimationCurve(new Keyframe(0, 0, 1, 1), new Keyframe(1, 1, 1, 1));
                claw.grabPlayer = arm.AddComponent<CraneGrabPlayer>();
                claw.pickUpParticle = arm.AddComponent<ParticleSystem>();
                claw.itemParent = root.transform;
                manager.claw = claw;

                button = manager.craneButton = Add<CraneButton>("Button", Vector3.zero, root.transform);
                button.image = button.gameObject.AddComponent<Image>();
                button.stateSprites = sprites;
                manager.collector = Add<CraneCollector>("Collector", new Vector3(-1, 0, 0), root.transform);
                manager.collector.gameObject.AddComponent<Collider>();
                manager.craneSpawner = Add<CraneSpawner>("Spawner", Vector3.zero, root.transform);
                manager.craneSpawner.prefabs = new List<CraneItem> { prefab };
                manager.craneSpawner.itemParent = root.transform;
                foreach (Vector3 p in prizes.Length > 0 ? prizes : new[] { new Vector3(2, 0.5f, 2) })
                    manager.craneSpawner.items.Add(Prize("duck", p, root.transform).gameObject);
                manager.dataCollector = root.AddComponent<MachineDataCollector>();
                manager.dataCollector.machineItems = octo ? MachineDataCollector.MachineItems.FoodCrane : MachineDataCollector.MachineItems.Crane;

                // The Octo Claw gets a rigidbody on the arm and joystick steering with a look-at
                // camera. The UFO catcher instead gets a UFO with a light, which RunGrab watches
                // for the magnet colour.
                if (octo)
                {
                    claw.clawBody = arm.AddComponent<Rigidbody>();
                    var food = root.AddComponent<FoodInputManager>();
                    food.claw = claw;
                    food.joystick = Add<Joystick>("Joystick", Vector3.zero, root.transform);
                    food.lookAt = Add<CameraLookAt>("Camera", new Vector3(2, 8, -6), root.transform);
                    manager.inputManager = food;
                }
                else
                {
                    claw.ufo = arm.AddComponent<UFO>();
                    claw.ufo.ufoLight = Add<Light>("Light", Vector3.zero, arm.transform);
                    manager.inputManager = root.AddComponent<UFOInputManager>();
                    ((UFOInputManager)manager.inputManager).claw = claw;
                }
            });
            // One frame lets the new machine start before the test acts on it.
            Engine.Step();
        }

        Vector3 Arm { get { return claw.armObj.transform.position; } }
        /// <summary>
        /// Hold presses the button and can keep it down for the given seconds. Release lets go,
        /// which ends each move stage.
        /// </summary>
        void Hold(float seconds = 0f) { button.OnPointerDown(new PointerEventData(null)); if (seconds > 0) Engine.Run(seconds); }
        void Release() { button.OnPointerUp(new PointerEventData(null)); }

        /// <summary>Runs the grab sequence to its end; returns the lowest point of the arm, and whether the magnet was seen on.</summary>
        (float lowest, bool magnet) RunGrab()
        {
            // Arm height is sampled every frame to find the lowest point, and a red UFO light on
            // any frame counts as the magnet being on. The run ends only when the arm has been
            // within 0.01 of the drop marker and is then back at the start. A further close
            // duration plus 0.1 s lets the claw finish closing.
            float lowest = Arm.y;
            bool magnet = false, dropped = false;
            Assert.True(Engine.RunUntil(() =>
            {
                lowest = Math.Min(lowest, Arm.y);
                magnet |= claw.ufo != null && claw.ufo.ufoLight.color.Equals(Color.red);
                dropped |= Vector3.Distance(Arm, claw.dropMarker.position) < 0.01f;
                return dropped && Vector3.Distance(Arm, claw.startMarker.position) < 0.01f;
            }, 20f));
            Engine.Run(claw.closeDuration + 0.1f);
            return (lowest, magnet);
        }

        [Fact]
        public void UfoCatcher_APlayPaysTheCoin_MovesForwardThenRight_GrabsAtThePrizeHeight_AndTheDroppedPrizeIsWon()
        {
            // Build adds one coin by default, so the first hold pays it and leaves zero.
            Build();
            Assert.Same(sprites[0], button.image.sprite);

            // A 1 s forward hold stops the arm at z 2, the duck's row, and switches the button to
            // the right-move sprite. A 1 s right hold then reaches x 2.
            Hold(1f);
            Release();
            Assert.Equal(0, h.Get<CoinManager>().Coins);
            Assert.Equal(2f, Arm.z, 1);
            Assert.Same(sprites[1], button.image.sprite);
            Hold(1f);
            Release();
            Assert.Equal(2f, Arm.x, 1);
            Assert.Same(sprites[2], button.image.sprite);

            // A press and release with no hold starts the grab.
            Hold();
            Release();
            var (lowest, magnet) = RunGrab();
            Assert.Equal(1.5f, lowest, 2);            // the duck's top (1.0) plus the grab offset, not the floor (0.5)
            Assert.True(magnet);
            Assert.Equal(Color.green, claw.ufo.ufoLight.color);
            Assert.Same(sprites[0], button.image.sprite);

            // The collector is triggered by hand with the duck's collider. The prize is recorded
            // at once, while destroying the duck and removing it from the spawner list take effect
            // after a frame.
            GameObject duck = manager.craneSpawner.items[0];
            manager.collector.gameObject.SendMessage("OnTriggerEnter", duck.GetComponent<Collider>(), SendMessageOptions.RequireReceiver);
            Engine.Step();
            Assert.True(h.Save.HasCollectedPrize("duck"));
            Assert.True(duck == null);
            Assert.Empty(manager.craneSpawner.items);
        }
        [Fact]
        public void WithoutEnoughCoins_TheHoldShowsTheNoCoinsWarning_AndTheClawStays()
        {
            // With no coins, the hold opens the no-coins modal instead of starting a play.
            Build(coins: 0);
            Hold(1f);
            Release();
            Assert.True(h.Get<ModalManager>().IsShowingModal());
            Assert.Equal(new Vector3(0, 5, 0), Arm);
            Assert.Same(sprites[0], button.image.sprite);
        }

        [Fact]
        public void OctoClaw_RestoresTheSavedFood_SteersInsideItsBounds_RecordsThePlay_AndCountsABeltPrize()
        {
            // The save holds one food-crane duck at (1, 0.5, 3), and the spawner restores just
            // that one instead of the default duck.
            Build(octo: true, save: s => s.FoodCraneItems.Add(new ItemSpawnData("duck", new Vector3(1, 0.5f, 3), Quaternion.identity)));
            var food = (FoodInputManager)manager.inputManager;
            GameObject saved = manager.craneSpawner.items[0];
            Assert.Single(manager.craneSpawner.items);
            Assert.Equal(new Vector3(1, 0.5f, 3), saved.transform.position);
            // The duck is marked as a belt item and moved to x 4, z 0, where the claw will end up
            // after steering.
            saved.AddComponent<BeltItem>();
            saved.transform.position = new Vector3(4, 0.5f, 0);

            // A drag 250 pixels to the right steers the claw along +x until it reaches the bound.
            food.joystick.OnDrag(new PointerEventData(null) { pressPosition = Vector2.zero, position = new Vector2(250, 0) });
            Engine.Run(2f);
            Assert.Equal(new Vector3(4, 5, 0), Arm);          // 3 a second to the right, held at the bound x = 4
            // The look-at camera turns to face the claw centre as the claw moves.
            Vector3 look = food.lookAt.transform.forward, toClaw = (claw.clawCenter.position - food.lookAt.transform.position).normalized;
            Assert.True(Vector3.Distance(look, toClaw) < 0.01f);
            // Letting go of the joystick leaves the claw where it is.
            food.joystick.OnPointerUp(new PointerEventData(null));
            Engine.Run(0.5f);
            Assert.Equal(4f, Arm.x, 3);

            // Pressing the button alone records the play stat, before any grab.
            Hold();
            Assert.Equal(1, h.Save.GetStat("OC_Play"));
            Release();
            // The grab over the moved duck also bottoms out at 1.5. Collecting that duck then
            // counts a belt prize as well as the prize itself.
            Assert.Equal(1.5f, RunGrab().lowest, 2);
            manager.collector.gameObject.SendMessage("OnTriggerEnter", saved.GetComponent<Collider>(), SendMessageOptions.RequireReceiver);
            Assert.Equal(1, h.Save.GetStat("OC_Belt_Prize_Earned"));
            Assert.True(h.Save.HasCollectedPrize("duck"));
        }

        [Fact]
        public void ADuplicatePrize_PaysTheDuplicateReward_AndSomethingNotAPrizeIsIgnored()
        {
            Build(prizes: new[] { new Vector3(1, 0.5f, 1), new Vector3(3, 0.5f, 3) });
            int coins = h.Get<CoinManager>().Coins;
            var items = manager.craneSpawner.items.ToArray();
            var collector = manager.collector.gameObject;

            // The claw's finger collider is not a prize, so sending it to the collector changes
            // nothing.
            collector.SendMessage("OnTriggerEnter", claw.grabColliders[0], SendMessageOptions.RequireReceiver);
            // The first duck is a new prize and pays no coins. The second is a duplicate, so it
            // pays duplicatePrizeReward and raises the quantity to 2.
            collector.SendMessage("OnTriggerEnter", items[0].GetComponent<Collider>(), SendMessageOptions.RequireReceiver);
            Assert.Equal(coins, h.Get<CoinManager>().Coins);
            collector.SendMessage("OnTriggerEnter", items[1].GetComponent<Collider>(), SendMessageOptions.RequireReceiver);
            Assert.Equal(coins + h.Get<RewardsManager>().duplicatePrizeReward, h.Get<CoinManager>().Coins);
            Assert.Equal(2, h.Save.CollectedPrizes.Find(p => p.Key == "duck").Qty);
            Engine.Step();
            Assert.Empty(manager.craneSpawner.items);
            // Both ducks are destroyed after the frame, while the claw, whose collider was also
            // sent, survives.
            Assert.True(items[0] == null && items[1] == null && claw != null);
            // BackToMenu sends the machine-use analytics event with the machine name, 5 coins
            // earned and a positive play time. It also sets the last game played to the UFO
            // catcher.
            manager.BackToMenu();
            var use = Analytics.Events.Find(e => e.name == "event_machine_use").data;
            Assert.Equal(("UFOCatcher", 5, (int)GameMachine.UFOCatcher), ((string)use["name"], (int)use["coins_earned"], h.Save.LastGamePlayed));
            Assert.True((TimeSpan)use["total_time_played"] > TimeSpan.Zero);
        }

        [Fact]
        public void TheMachinesItems_AreSavedOnPause_AndSpawnedThereNextTime_AndASpawnListRecordsTheLayout()
        {
            Build(prizes: new[] { new Vector3(1, 0.5f, 1), new Vector3(3, 0.5f, 2) });
            // Pausing saves the machine's item positions in spawner order.
            Engine.Pause(true);
            Assert.Equal(new[] { new Vector3(1, 0.5f, 1), new Vector3(3, 0.5f, 2) }, h.Save.CraneItems.ConvertAll(i => i.position));

            // The machine is destroyed and a frame is stepped before rebuilding, so only the new
            // machine's objects exist.
            UnityEngine.Object.Destroy(manager.gameObject);
            Engine.Step();
            // The second Build reuses the holder and its save, so the two saved positions are
            // spawned instead of the given one at (2, 0.5, 2).
            Build(prizes: new Vector3(2, 0.5f, 2));
            Assert.Equal(new[] { new Vector3(1, 0.5f, 1), new Vector3(3, 0.5f, 2) }, manager.craneSpawner.items.ConvertAll(i => i.transform.position));

            var layout = ScriptableObject.CreateInstance<GameSpawnList>();
            layout.spawns = new List<ItemSpawnData> { new ItemSpawnData("old", Vector3.zero, Quaternion.identity) };
            // Clear drops the old entry, and then Add records each item's key and position in
            // order.
            layout.Clear();
            manager.craneSpawner.items.ForEach(i => layout.Add(i.GetComponent<CraneItem>()));
            Assert.Equal(new[] { "duck", "duck" }, layout.spawns.ConvertAll(s => s.key));
            Assert.Equal(new Vector3(3, 0.5f, 2), layout.spawns[1].position);
        }

        [Fact]
        public void EnableHighlight_LightsThePrizeUnderTheClaw_AndClearsItWhenTheClawMovesOffOrStops()
        {
            Build();
            MeshRenderer duck = manager.craneSpawner.items[0].GetComponent<MeshRenderer>();
            // The arm starts at (0, 5, 0) above no prize, so nothing is highlighted until it moves
            // over the duck at x 2, z 2.
            claw.EnableHighlight(true);
            Engine.Step();
            Assert.Null(claw.previousObject);
            claw.armObj.transform.position = new Vector3(2, 5, 2);
            Engine.Step();
            Assert.Same(duck, claw.previousObject);
            // Disabling clears both the highlighted renderer and the running routine.
            claw.EnableHighlight(false);
            Assert.Null(claw.previousObject);
            Assert.Null(claw.highlightRoutine);

            bool open = false, low = false;         // a plain open takes its full duration; a plain moving claw lowers to the floor
            claw.OpenClaw(() => open = true);
            Engine.Run(1f);
            Assert.False(open);
            // The plain MovingClaw is given the same arm and floor marker, so lowering it moves
            // the shared arm down to y 0.5.
            var plain = claw.gameObject.AddComponent<MovingClaw>();
            plain.armObj = claw.armObj; plain.minHeight = claw.minHeight;
            plain.Lower(() => low = true);
            Assert.True(Engine.RunUntil(() => open && low, 10f));
            Assert.Equal(0.5f, Arm.y);
        }
    }
}
