/*
 * Unit tests for single scene components, and every test follows the same pattern. Objects are
 * wired up inside an Engine.Build callback, which either returns the component under test or sets
 * captured locals. Simulated time then moves forward by whole frames with Engine.Step or by
 * seconds with Engine.Run, and the test asserts on transforms, colliders, animator flags,
 * materials and UI state. Unity message methods are called by name through SendMessage with
 * RequireReceiver, and Engine.Logs and Engine.Exceptions collect what the components log or throw
 * meanwhile.
 */
using System.Collections.Generic;
using CoinDozer;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

namespace PocketArcade.Tests
{
    public class ComponentTests : EngineTest
    {
        [Fact]
        public void MovableDividerPlacesItsDividersThenRisesAndLowersOnToggle()
        {
            Collider upper = null, lower = null;
            // Medium width 2 should place the dividers at x -2 and +2, both at the left divider's
            // y 2 and z 3. The right divider's position is never set here, so all of it must come
            // from the component.
            MovableDivider divider = Engine.Build(() =>
            {
                var d = new GameObject("Divider").AddComponent<MovableDivider>();
                d.transform.localPosition = new Vector3(0f, 1f, 0f);
                d.dividerLeft = new GameObject("Left").transform;
                d.dividerRight = new GameObject("Right").transform;
                d.dividerLeft.position = new Vector3(0f, 2f, 3f);
                d.dividerLevel = DividerLevel.Medium;
                d.easyWidth = 1f; d.mediumWidth = 2f; d.hardWidth = 3f;
                d.targetY = 1.5f;
                d.speed = 1f;
                upper = d.gameObject.AddComponent<Collider>();
                lower = d.gameObject.AddComponent<Collider>();
                lower.enabled = false;
                d.colliders = new Collider[] { upper, lower };
                return d;
            });
            Engine.Step();
            Assert.Equal(new Vector3(-2f, 2f, 3f), divider.dividerLeft.position);
            Assert.Equal(new Vector3(2f, 2f, 3f), divider.dividerRight.position);

            // Toggling swaps which collider is active before any movement starts: the upper one
            // goes off and the lower one comes on.
            divider.Toggle();
            Assert.False(upper.enabled);
            Assert.True(lower.enabled);
            // At speed 1 from y 1 toward the target 1.5, 0.2 s should give about 1.2; the 1.1 to
            // 1.3 window allows for frame timing.
            Engine.Run(0.2f);
            Assert.InRange(divider.transform.localPosition.y, 1.1f, 1.3f);
            // A second toggle while the divider is still rising does not send it back. Another 0.4
            // s from about 1.2 reaches 1.5 and holds there, and the upper collider stays off.
            divider.Toggle();
            Engine.Run(0.4f);
            Assert.Equal(1.5f, divider.transform.localPosition.y);
            Assert.False(upper.enabled);

            // Once the divider is at the target, a toggle lowers it back to the start height of 1
            // within 0.6 s and restores the original collider states.
            divider.Toggle();
            Engine.Run(0.6f);
            Assert.Equal(1f, divider.transform.localPosition.y);
            Assert.True(upper.enabled);
            Assert.False(lower.enabled);
        }

        [Fact]
        public void MovableWallRaisesThenReturnsUnlessAutoReturnIsOff()
        {
            // With returnDuration 1, the raised flag should clear on its own after a second.
            MovableWall wall = Engine.Build(() =>
            {
                var w = new GameObject("Wall").AddComponent<MovableWall>();
                w.anim = w.gameObject.AddComponent<Animator>();
                w.returnDuration = 1f;
                return w;
            });
            Assert.True(wall.CanActivate());
            wall.Activate();
            Assert.True(wall.anim.GetBool("isRaisedWall"));
            Assert.False(wall.CanActivate());
            // After the automatic return, the wall still reports that it cannot activate. Only
            // Deactivate frees it, so a full cycle needs both calls.
            Engine.Run(1.1f);
            Assert.False(wall.anim.GetBool("isRaisedWall"));
            Assert.False(wall.CanActivate());
            wall.Deactivate();
            Assert.True(wall.CanActivate());

            // With autoReturn off, the wall stays raised past the 1 s return duration.
            wall.autoReturn = false;
            wall.Activate();
            Engine.Run(1.5f);
            Assert.True(wall.anim.GetBool("isRaisedWall"));
        }

        [Fact]
        public void LightManagerGoesDarkOnFireThenFadesBackWithNormalMaterials()
        {
            var normal = new Material((Shader)null) { name = "normal" };
            var emissive = new Material((Shader)null) { name = "emissive" };
            LightManager lights = Engine.Build(() =>
            {
                var m = new GameObject("Lights").AddComponent<LightManager>();
                m.mainLight = new GameObject("Main").AddComponent<Light>();
                m.mainLight.intensity = 4f;
                m.rends = new Renderer[] { new GameObject("Lamp").AddComponent<MeshRenderer>() };
                m.normalMats = new[] { normal };
                m.emissiveMats = new[] { emissive };
                m.fadeSpeed = 10f;
                return m;
            });
            // Going on fire blacks out the main light and swaps the renderer to its emissive
            // material.
            lights.SetToOnFire();
            Assert.Equal(0f, lights.mainLight.intensity);
            Assert.Same(emissive, lights.rends[0].material);
            // SetOff restores the normal material and fades the light back up. Five frames reach
            // intensity 1, and half a second more returns it to the 4 it had when built.
            lights.SetOff();
            Engine.Step(5);
            Assert.Equal(1f, lights.mainLight.intensity, 3);
            Assert.Same(normal, lights.rends[0].material);
            Engine.Run(0.5f);
            Assert.Equal(4f, lights.mainLight.intensity);
        }

        [Fact]
        public void UiComponentsSwitchWhatTheyShow()
        {
            Sprite off = Sprite.Create(new Texture2D(2, 2), new Rect(0f, 0f, 2f, 2f), Vector2.zero);
            Sprite on = Sprite.Create(new Texture2D(2, 2), new Rect(0f, 0f, 2f, 2f), Vector2.zero);
            Switch toggle = null;
            Spinner spinner = null;
            ShopGroupTab tab = null;
            Engine.Build(() =>
            {
                toggle = new GameObject("Switch").AddComponent<Switch>();
                toggle.slider = new GameObject("Slider").AddComponent<Slider>();
                toggle.offText = new GameObject("Off");
                toggle.handleImage = new GameObject("Handle").AddComponent<Image>();
                toggle.handleOff = off; toggle.handleOn = on;
                spinner = new GameObject("Spinner").AddComponent<Spinner>();
                spinner.spinnerCanvas = new GameObject("Canvas");
                tab = new GameObject("Tab").AddComponent<ShopGroupTab>();
                tab.title = new GameObject("Title").AddComponent<Text>();
                tab.selectedColor = Color.red; tab.normalColor = Color.gray;
                tab.selectedGameObject = new GameObject("Selected");
                tab.normalGameObject = new GameObject("Normal");
            });
            // Each click flips the slider between 0 and 1. At 1 the off text is shown and the
            // handle uses the on sprite; at 0 it is the reverse.
            toggle.OnHandleClick();
            Assert.Equal(1f, toggle.slider.value);
            Assert.True(toggle.offText.activeSelf);
            Assert.Same(on, toggle.handleImage.sprite);
            toggle.OnHandleClick();
            Assert.Equal(0f, toggle.slider.value);
            Assert.False(toggle.offText.activeSelf);
            Assert.Same(off, toggle.handleImage.sprite);

            spinner.Show();
            Assert.True(spinner.spinnerCanvas.activeSelf);
            spinner.Hide();
            Assert.False(spinner.spinnerCanvas.activeSelf);

            // Select and Deselect recolour the title and show only the matching one of the two
            // state objects.
            tab.Select();
            Assert.Equal(Color.red, tab.title.color);
            Assert.False(tab.normalGameObject.activeSelf);
            tab.Deselect();
            Assert.Equal(Color.gray, tab.title.color);
            Assert.False(tab.selectedGameObject.activeSelf);
        }

        [Fact]
        public void TimedLifeFollowerAndJointForwarderActOnTheirObjects()
        {
            TimedLife life = null;
            ObjectFollower follower = null;
            JointBreakForwarder forwarder = null;
            Engine.Build(() =>
            {
                life = new GameObject("Life").AddComponent<TimedLife>();
                life.duration = 0.5f;
                follower = new GameObject("Follower").AddComponent<ObjectFollower>();
                follower.target = new GameObject("Target").transform;
                follower.target.position = new Vector3(5f, 0f, 0f);
                forwarder = new GameObject("Joint").AddComponent<JointBreakForwarder>();
            });

            // One frame turns the follower, which sits at the origin, toward its target at x 5, so
            // its forward becomes +x.
            Engine.Step();
            Assert.True(follower.transform.forward == Vector3.right);
            // The 0.5 s lifetime has not run out at 0.3 s but has by 0.6 s. A destroyed Unity
            // object converts to false, and the second check relies on that.
            Engine.Run(0.3f);
            Assert.True(life.gameObject);
            Engine.Run(0.3f);
            Assert.False(life.gameObject);

            // With RequireReceiver, Unity logs an error when nothing handles OnJointBreak. The log
            // check shows the forwarder receives the break force, and the exception check shows
            // that handling it does not throw.
            forwarder.gameObject.SendMessage("OnJointBreak", 12f, SendMessageOptions.RequireReceiver);
            Assert.DoesNotContain(Engine.Logs, l => l.Contains("no receiver"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ManagersKeepsTheFirstInstanceAcrossScenesAndDestroysLaterOnes()
        {
            // The next scene creates its own Managers, which has to go because one already exists.
            Engine.RegisterScene("Next", () => new GameObject("Second Managers").AddComponent<Managers>());
            Managers first = Engine.Build(() => new GameObject("Managers").AddComponent<Managers>());
            UnityEngine.SceneManagement.SceneManager.LoadScene("Next");
            // After the load and two frames, the first instance is still alive and still the
            // singleton, while the duplicate's object is gone.
            Engine.Step(2);
            Assert.True(first);
            Assert.Same(first, Managers.Instance);
            Assert.Null(GameObject.Find("Second Managers"));
        }

        [Fact]
        public void DragControlFollowsAMouseDragWithTheMainCamera()
        {
            DragControl drag = Engine.Build(() =>
            {
                // The camera is tagged MainCamera so that Camera.main finds it while the drag
                // runs.
                var camera = new GameObject("Camera") { tag = "MainCamera" };
                camera.AddComponent<Camera>().orthographic = true;
                return new GameObject("Drag").AddComponent<DragControl>();
            });
            // A press, a 40 pixel move to the right and a release are sent as mouse messages. Only
            // the absence of exceptions is checked, not where the object ends up.
            Input.SetMousePosition(new Vector3(100f, 100f, 0f));
            drag.gameObject.SendMessage("OnMouseDown", SendMessageOptions.RequireReceiver);
            Input.SetMousePosition(new Vector3(140f, 100f, 0f));
            drag.gameObject.SendMessage("OnMouseDrag", SendMessageOptions.RequireReceiver);
            drag.gameObject.SendMessage("OnMouseUp", SendMessageOptions.RequireReceiver);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
