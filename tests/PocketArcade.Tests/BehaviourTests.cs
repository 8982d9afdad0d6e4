/*
 * Exercises BaseBehaviour's input routing and helpers, the Actions coroutines and SignalManager
 * under the headless engine. InputRecorder logs one line for each input hook it receives. Each
 * input test therefore drives Input, steps frames and compares the whole list. The Actions test
 * runs game time and checks both the positions and the order in which the handlers fire.
 */
using System.Collections.Generic;
using Lanretor.Util;
using Signals;
using UnityEngine;
using Xunit;

namespace PocketArcade.Tests
{
    public class BehaviourTests : EngineTest
    {
        /// <summary>
        /// Each line holds the hook name and the arguments that its check needs, such as the touch
        /// ID and x for Began and the x delta for Moved.
        /// </summary>
        class InputRecorder : BaseBehaviour
        {
            public readonly List<string> seen = new List<string>();
            protected override void InputBegan(string input, int touchID, Vector3 position) { seen.Add("Began " + input + " " + touchID + " " + position.x); }
            protected override void InputMoved(string input, int touchID, Vector3 position, Vector3 deltaPosition) { seen.Add("Moved " + input + " " + deltaPosition.x); }
            protected override void InputStationary(string input, int touchID, Vector3 position, float deltaTime) { seen.Add("Stationary " + input); }
            protected override void InputEnded(string input, int touchID, Vector3 position, float deltaTime) { seen.Add("Ended " + input); }
            protected override void InputCanceled(int touchID, Vector3 position, float deltaTime) { seen.Add("Canceled " + touchID); }
        }

        static InputRecorder Observe()
        {
            InputRecorder recorder = Engine.Build(() => new GameObject("Input").AddComponent<InputRecorder>());
            recorder.ObserveInput("Fire1");
            return recorder;
        }

        [Fact]
        public void ObserveInputRoutesTheMouseButtonEveryFrame()
        {
            // On a desktop player the mouse drives Fire1. Pressing it at x 10 gives Began with
            // touch ID -1, and a held frame with no motion gives Stationary. Moving to 15 then
            // gives Moved with delta 5, and release gives Ended.
            Application.platform = RuntimePlatform.LinuxPlayer;
            InputRecorder recorder = Observe();
            Input.SetMousePosition(new Vector3(10f, 0f, 0f));
            Input.SetButton("Fire1", true);
            Engine.Step();
            Engine.Step();
            Input.SetMousePosition(new Vector3(15f, 0f, 0f));
            Engine.Step();
            Input.SetButton("Fire1", false);
            Engine.Step();
            Assert.Equal(new[] { "Began Fire1 -1 10", "Stationary Fire1", "Moved Fire1 5", "Ended Fire1" }, recorder.seen);
        }

        [Fact]
        public void ObserveInputTakesTouchesOnDevicesAndInTheEditorButNotTheMouseOnDevices()
        {
            // On Android the held button is ignored and only touches count; a touch is reported
            // under the input name Touch with its finger ID.
            Application.platform = RuntimePlatform.Android;
            InputRecorder recorder = Observe();
            Input.SetButton("Fire1", true);
            Engine.Step();
            Assert.Empty(recorder.seen);
            Input.SetTouches(new Touch { fingerId = 2, phase = TouchPhase.Began, position = new Vector2(7f, 1f) });
            Engine.Step();
            Input.SetTouches(new Touch { fingerId = 2, phase = TouchPhase.Canceled });
            Engine.Step();
            Assert.Equal(new[] { "Began Touch 2 7", "Canceled 2" }, recorder.seen);

            // In the editor the mouse is read again. Releasing Fire1, which was pressed during the
            // Android part, gives Ended as the third line although no Began was recorded for it.
            Application.platform = RuntimePlatform.OSXEditor;
            Input.SetTouches();
            Input.SetButton("Fire1", false);
            Engine.Step();
            Assert.Equal("Ended Fire1", recorder.seen[2]);
        }

        [Fact]
        public void CreateChildIfNotExistsMakesTheChildOnceAndPrintHonoursVerbose()
        {
            InputRecorder behaviour = Engine.Build(() => new GameObject("Holder").AddComponent<InputRecorder>());
            GameObject child = behaviour.CreateChildIfNotExists("Child");
            Assert.Same(behaviour.transform, child.transform.parent);
            Assert.Same(child, behaviour.CreateChildIfNotExists("Child"));
            // A Transform enumerates its children, so Single proves the second call made no new
            // child.
            Assert.Single(behaviour.transform);

            // verbose must start true, since hello is logged; the logged line ends with the
            // object's name in parentheses followed by the message.
            behaviour.Print("hello");
            behaviour.verbose = false;
            behaviour.Print("quiet");
            Assert.Contains(Engine.Logs, l => l.EndsWith("(Holder): hello"));
            Assert.DoesNotContain(Engine.Logs, l => l.Contains("quiet"));
        }

        [Fact]
        public void ActionsMoveObjectsOverGameTimeThenCallTheirHandler()
        {
            Transform a = null, b = null;
            BaseBehaviour host = Engine.Build(() =>
            {
                a = new GameObject("A").transform;
                b = new GameObject("B").transform;
                b.position = new Vector3(10f, 0f, 0f);
                return new GameObject("Host").AddComponent<BaseBehaviour>();
            });
            var done = new List<string>();
            host.StartCoroutine(Actions.SwapObjects(a, b, 0.5f, (x, y) => done.Add("swap")));
            // This is about half way: a linear move at 0.24 of 0.5 seconds would put a at 4.8,
            // inside the 4 to 6 range.
            Engine.Run(0.24f);
            Assert.InRange(a.position.x, 4f, 6f);
            Engine.Run(0.3f);
            Assert.Equal(new Vector3(10f, 0f, 0f), a.position);
            Assert.Equal(Vector3.zero, b.position);

            host.StartCoroutine(Actions.SmoothSwapObjects(a, b, 0.5f, (x, y) => done.Add("smoothswap")));
            host.StartCoroutine(Actions.WaitObject(a, 1f, x => done.Add("wait")));
            // After 0.1 of 0.5 seconds a linear swap would have a at 8, so the 8.5 to 9.5 range
            // expects the smooth swap to start slower.
            Engine.Run(0.1f);
            Assert.InRange(a.position.x, 8.5f, 9.5f);
            Engine.Run(0.5f);
            Assert.Equal(Vector3.zero, a.position);
            Assert.Equal(new[] { "swap", "smoothswap" }, done);

            host.StartCoroutine(Actions.MoveObject(a, Vector3.zero, Vector3.up, 0.2f, x => done.Add("move")));
            Engine.Run(0.3f);
            Assert.Equal(Vector3.up, a.position);
            // The wait started with the smooth swap and lasts 1 second, and 0.9 seconds have
            // passed. It therefore ends 0.1 seconds into this run, before the 0.2-second smooth
            // move, giving move, wait, smoothmove.
            host.StartCoroutine(Actions.SmoothMoveObject(a, Vector3.up, Vector3.down, 0.2f, x => done.Add("smoothmove")));
            Engine.Run(0.5f);
            Assert.Equal(Vector3.down, a.position);
            Assert.Equal(new[] { "swap", "smoothswap", "move", "wait", "smoothmove" }, done);
        }

        [Fact]
        public void SignalsReachEachReceiverOncePerPublishUntilCleared()
        {
            Engine.Build(() => new GameObject("Signals").AddComponent<SignalManager>());
            Engine.Step();
            var heard = new List<string>();
            // Two receivers on one signal hear it in the order they were registered, and the
            // receiver of the other signal is not called.
            SignalManager.Instance.Register(GenericSignals.DOZER_COIN_ADDED, () => heard.Add("a"));
            SignalManager.Instance.Register(GenericSignals.DOZER_COIN_ADDED, () => heard.Add("b"));
            SignalManager.Instance.Register(GenericSignals.DOZER_COIN_REMOVED, () => heard.Add("removed"));
            SignalManager.Instance.Publish(GenericSignals.DOZER_COIN_ADDED);
            Assert.Equal(new[] { "a", "b" }, heard);
            // Clear drops every receiver of that signal, and publishing a name with none
            // registered neither calls anything nor throws.
            SignalManager.Instance.Clear(GenericSignals.DOZER_COIN_ADDED);
            SignalManager.Instance.Publish(GenericSignals.DOZER_COIN_ADDED);
            SignalManager.Instance.Publish("unknown");
            Assert.Equal(2, heard.Count);
        }
    }
}
