/*
 * Builds a prize wall scene by driving the engine loop frame by frame, then checks the rack
 * layout, the paging, the camera panning, prize selection and the back key. BuildWall sets up the
 * holder and the won prizes, creates the rack and page prefabs and three collections, builds the
 * camera that carries PrizeWallManager, and steps one frame so Start runs. Every test must call
 * BuildWall first, because the wall field is set only there. Touch and BackKey hold their input
 * for a single step and then clear it, so a touch or key never carries into later frames.
 */
using System.Collections.Generic;
using System.Linq;
using Lanretor.Util;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace PocketArcade.Tests
{
    /// <summary>Issue 10: the prize wall gallery.</summary>
    public class PrizeWallTests : EngineTest
    {
        /// <summary>
        /// Null until BuildWall assigns the built manager.
        /// </summary>
        PrizeWallManager wall;
        /// <summary>
        /// Registered under "common_gallery_touch", so Job 3 can use Assert.Same to check that the
        /// audio source got exactly this clip.
        /// </summary>
        readonly AudioClip touchSound = new AudioClip();

        /// <summary>
        /// Builds a collection prefab with one child per key, spaced 2 units apart along x, each
        /// with a collider, a kinematic rigidbody and a WallItem. For example, Collection("Cars",
        /// "car", "bus") puts car at local x 0 and bus at local x 2, with descriptions "car desc"
        /// and "bus desc".
        /// </summary>
        static GameObject Collection(string name, params string[] keys)
        {
            return Engine.Prefab(name, go =>
            {
                for (int i = 0; i < keys.Length; i++)
                {
                    // Layer 8 is the layer that BuildWall names "Prize".
                    var prize = new GameObject(keys[i]) { layer = 8 };
                    prize.transform.SetParent(go.transform);
                    prize.transform.localPosition = new Vector3(2f * i, 0f, 0f);
                    prize.AddComponent<Collider>();
                    // Starts kinematic; Job 3 expects this to be switched off while the prize is
                    // selected.
                    prize.AddComponent<Rigidbody>().isKinematic = true;
                    var item = prize.AddComponent<WallItem>();
                    item.key = keys[i];
                    item.description = keys[i] + " desc";
                }
            });
        }

        /// <summary>The prize wall scene as the engine loads it, after boot and the given prizes won: the camera carries the wall;
        /// three collections go on racks of two shelves; then the first frame runs Start.</summary>
        void BuildWall(params string[] collected)
        {
            // The layer is named before anything in the scene is built.
            LayerMask.SetLayerName(8, "Prize");
            var h = GameHolder.Build(more => more.Get<SoundManager>().sounds.Add(new GameSound { key = "common_gallery_touch", clip = touchSound }));
            // Each key is recorded as won with "octo_claw"; Job 1 expects exactly these WallItems
            // to come out unlocked.
            foreach (string key in collected) h.Get<PrizeManager>().CollectPrize(key, "octo_claw");
            GameObject rackPrefab = Engine.Prefab("Rack", go =>
            {
                var rack = go.AddComponent<Rack>();
                // Two shelves per rack, so three collections fill two racks and leave the fourth
                // shelf empty.
                rack.shelves = new[] { GameHolder.Child<Shelf>(go, "Top"), GameHolder.Child<Shelf>(go, "Bottom") };
                rack.shelves[1].transform.localPosition = new Vector3(0f, -3f, 0f);
            });
            // Job 1 expects one page image per rack: white for the current rack and gray for the
            // others.
            Image page = Engine.Prefab("Page", go => go.AddComponent<Image>()).GetComponent<Image>();
            var data = ScriptableObject.CreateInstance<WallListData>();
            // Five prizes in total, which gives the "of 5" in the count text.
            data.collections = new List<GameObject> { Collection("Ducks", "duck", "swan"), Collection("Cars", "car", "bus"), Collection("Gems", "ruby") };
            wall = Engine.Build(() =>
            {
                // The MainCamera tag lets Camera.main find this camera, which the locked-prize
                // test uses to aim a tap.
                var cam = new GameObject("Main Camera") { tag = "MainCamera" };
                cam.AddComponent<Camera>();
                var w = cam.AddComponent<PrizeWallManager>();
                w.rackPrefab = rackPrefab;
                w.prizeData = data;
                w.observeTransform = new GameObject("Observe").transform;
                w.observeTransform.SetParent(cam.transform);
                // With the camera at the origin, the observe point sits at (0, 0, 10), where Job 3
                // expects a selected prize to end up.
                w.observeTransform.localPosition = new Vector3(0f, 0f, 10f);
                w.fader = GameHolder.Child<GraphicFader>(cam);
                w.fader.graphics = new Graphic[] { GameHolder.Child<Image>(cam, "Shade") };
                w.text = GameHolder.Child<Text>(cam, "Count");
                w.selectedText = GameHolder.Child<Text>(cam, "Description");
                w.galleryUI = new GameObject("Gallery");
                w.selectedUI = new GameObject("Selected");
                w.control = GameHolder.Child<PanControl>(cam);
                w.pager = GameHolder.Child<Pager>(cam);
                w.pager.pagePrefab = page;
                w.leftUI = GameHolder.Child<Button>(cam, "Left").gameObject;
                w.rightUI = GameHolder.Child<Button>(cam, "Right").gameObject;
                w.audioSource = cam.AddComponent<AudioSource>();
                return w;
            });
            // This single step runs Start, so Job 1 can assert on the layout straight after
            // BuildWall.
            Engine.Step();
        }

        /// <summary>
        /// Searches the WallItems on all racks; Single throws if no item or more than one item has
        /// the key.
        /// </summary>
        WallItem Prize(string key) { return wall.racks.SelectMany(r => r.GetComponentsInChildren<WallItem>()).Single(i => i.key == key); }
        /// <summary>
        /// Reads the left and right button states, for example "False True" on the first rack.
        /// </summary>
        string Buttons() { return $"{wall.leftUI.GetComponent<Button>().interactable} {wall.rightUI.GetComponent<Button>().interactable}"; }
        /// <summary>
        /// Alpha of the Shade image, the fader's only graphic.
        /// </summary>
        float Alpha() { return wall.fader.graphics[0].color.a; }

        /// <summary>
        /// Sets one touch for a single step and then clears all touches; dx becomes the touch's x
        /// delta.
        /// </summary>
        static void Touch(TouchPhase phase, Vector2 at, float dx = 0f)
        {
            Input.SetTouches(new Touch { phase = phase, position = at, deltaPosition = new Vector2(dx, 0f) });
            Engine.Step();
            Input.SetTouches();
        }
        static readonly Vector2 Centre = new Vector2(540f, 960f);

        /// <summary>
        /// Holds Escape for one step, releases it, then runs two seconds so that any move the key
        /// started can finish.
        /// </summary>
        static void BackKey()
        {
            Input.SetKey(KeyCode.Escape, true);
            Engine.Step();
            Input.SetKey(KeyCode.Escape, false);
            Engine.Run(2f);
        }

        // Job 1
        [Fact]
        public void Start_StocksTheCollectionsOnRacksSpacingApart_CountsTheCollected_AndPagesEachRack()
        {
            BuildWall("duck", "car");

            // The racks are expected at z 38 and 12 units apart along x.
            Assert.Equal(new[] { new Vector3(0f, 0f, 38f), new Vector3(12f, 0f, 38f) }, wall.racks.Select(r => r.transform.position));
            // Shelves are read in rack order, two collections per rack; the fourth shelf is empty,
            // so it joins to "".
            Assert.Equal(new[] { "duck swan", "car bus", "ruby", "" },
                wall.racks.SelectMany(r => r.GetComponent<Rack>().shelves).Select(s => string.Join(" ", s.GetComponentsInChildren<WallItem>().Select(i => i.key))));
            Assert.Equal(new[] { "duck", "car" }, wall.racks.SelectMany(r => r.GetComponentsInChildren<WallItem>()).Where(i => i.unlocked).Select(i => i.key));
            Assert.Equal("2 of 5 collected", wall.text.text);
            Assert.Equal(new[] { Color.white, Color.gray }, wall.pager.GetComponentsInChildren<Image>().Select(i => i.color));
            // On the first rack the left button is disabled and the right one is enabled.
            Assert.Equal("False True", Buttons());
        }

        // Job 2
        [Fact]
        public void NextAndPreviousRack_AFlickAndADrag_MoveTheCameraRackByRack_AndTheButtonsFollowTheEnds()
        {
            BuildWall();
            // Each move gets two seconds to settle; the camera x should then equal the target
            // rack's x, 12 for rack 1.
            wall.NextRack();
            Engine.Run(2f);
            Assert.Equal(12f, wall.transform.position.x, 1);
            Assert.Equal("True False", Buttons());
            Assert.Equal(new[] { Color.gray, Color.white }, wall.pager.GetComponentsInChildren<Image>().Select(i => i.color));
            wall.PreviousRack();
            Engine.Run(2f);
            Assert.Equal(0f, wall.transform.position.x, 1);
            Assert.Equal("False True", Buttons());

            Touch(TouchPhase.Began, Centre);
            // A 100-pixel drag to the left, released at once, is expected to move on to the next
            // rack.
            Touch(TouchPhase.Moved, Centre - new Vector2(100f, 0f), -100f);
            Touch(TouchPhase.Ended, Centre - new Vector2(100f, 0f));
            Engine.Run(2f);
            Assert.Equal(12f, wall.transform.position.x, 1);
            Assert.Equal(1, wall.currentIndex);

            Touch(TouchPhase.Began, Centre);
            // Holding a 400-pixel drag to the right only pulls the camera to x 4; releasing it
            // snaps back to rack 0 instead of moving a whole rack.
            Touch(TouchPhase.Moved, Centre + new Vector2(400f, 0f), 400f);
            Engine.Run(1f);
            Assert.Equal(4f, wall.transform.position.x, 1);
            Touch(TouchPhase.Ended, Centre + new Vector2(400f, 0f));
            Engine.Run(2f);
            Assert.Equal(0f, wall.transform.position.x, 1);
            Assert.Equal(0, wall.currentIndex);
            Assert.Equal("False True", Buttons());
        }

        // Job 3
        [Fact]
        public void PressingACollectedPrize_ShowsItSpinningAtTheObservePoint_TheBackKeyPutsItBack_AndThenReturnsToTheMenu()
        {
            BuildWall("duck");
            WallItem duck = Prize("duck");
            // A tap at Centre is expected to hit the duck on the first shelf and select it.
            Touch(TouchPhase.Began, Centre);
            Touch(TouchPhase.Ended, Centre);
            Assert.Same(duck, wall.selected);
            // Selection swaps the gallery UI for the selected UI and plays the touch clip.
            Assert.False(wall.galleryUI.activeSelf);
            Assert.True(wall.selectedUI.activeSelf);
            Assert.Equal("duck desc", wall.selectedText.text);
            Assert.Same(touchSound, wall.audioSource.clip);

            // After two seconds the duck should sit at the observe point, with the shade at alpha
            // 0 and its rigidbody no longer kinematic.
            Engine.Run(2f);
            Assert.Equal(new Vector3(0f, 0f, 10f), duck.transform.position);
            Assert.Equal(0f, Alpha());
            Assert.False(duck.GetComponent<Rigidbody>().isKinematic);
            Quaternion before = duck.transform.rotation;
            // One more step must change the duck's rotation, which shows it is spinning.
            Engine.Step();
            Assert.NotEqual(before, duck.transform.rotation);

            // Records scene-change events so the test can tell "put the prize back" apart from
            // "leave the wall".
            var menu = new List<OnChangeSceneStartEvent>();
            EventManager.Instance.AddListener<OnChangeSceneStartEvent>(menu.Add);
            // The first back press returns the duck to its shelf at (0, 0, 38), removes its
            // ObjectRotator and brings the shade back to alpha 1, with no scene change.
            BackKey();
            Assert.Null(wall.selected);
            Assert.Equal(new Vector3(0f, 0f, 38f), duck.transform.position);
            Assert.Null(duck.GetComponent<ObjectRotator>());
            Assert.Equal(1f, Alpha());
            Assert.True(wall.galleryUI.activeSelf);
            Assert.Empty(menu);

            // With nothing selected, a back press raises exactly one scene change.
            BackKey();
            Assert.Single(menu);
        }

        [Fact]
        public void ALockedPrizeDoesNotOpen_AndDidPressBackWaitsUntilThePrizeHasArrived()
        {
            BuildWall("duck");
            WallItem duck = Prize("duck");
            // The swan is not unlocked; its world position is projected to the screen so the tap
            // lands on it.
            Vector2 swan = Camera.main.WorldToScreenPoint(Prize("swan").transform.position);
            Touch(TouchPhase.Began, swan);
            Touch(TouchPhase.Ended, swan);
            Assert.Null(wall.selected);
            Assert.True(wall.galleryUI.activeSelf);

            // A back press right after Select, while the duck is still travelling, is expected to
            // be ignored, so the duck stays selected.
            wall.Select(duck);
            wall.DidPressBack();
            Engine.Run(2f);
            Assert.Same(duck, wall.selected);
            // Once the duck has arrived, the back press deselects it and returns it to its shelf.
            wall.DidPressBack();
            Engine.Run(2f);
            Assert.Null(wall.selected);
            Assert.Equal(new Vector3(0f, 0f, 38f), duck.transform.position);
        }
    }
}
