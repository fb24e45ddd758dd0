/*
 * Checks two paths: key presses made through InputDriver reaching the handlers a UIMain screen
 * registered, and animator state enter and exit callbacks registered through
 * AnimatorStateBehaviour. The "Engine" collection keeps these tests from running in parallel with
 * others in that collection, since all of them share Engine and input state. xUnit builds a new
 * instance for each test, so the constructor and Dispose release every key and reset Engine around
 * each one. The animation test writes a controller file into a temporary folder and points
 * AssetsRoot.Path at it before loading it through Addressables, and Dispose undoes both.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Dradavio;
using StandIn;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>
    /// A menu screen as the game's screens are: it registers hotkey handlers with UIMain. Its input
    /// gate is open, since the real one needs UIManager to call it the top screen.
    /// </summary>
    public class HotkeyTestScreen : UIMain
    {
        protected override bool ActiveInput(HotkeyDefine hotkey) => true;

        public void OnButton(HotkeyDefine hotkey, Action action)
        {
            // The caller's action is wrapped in a new lambda to fit the registration delegate, and
            // the third argument, false, is passed to AddHotkeyButtonOp unchanged.
            AddHotkeyButtonOp(hotkey, () => action(), false);
        }

        public void OnBool(HotkeyDefine hotkey, Action<bool> action)
        {
            // The cast picks the CustomInputCallbackBool form of AddHotkeyOp, so the handler gets
            // the key's bool state: true on press and false on release, as the test below checks.
            AddHotkeyOp(hotkey, (CustomInputCallbackBool)(b => action(b)));
        }
    }

    [Collection("Engine")]
    public class InputAndAnimationTests : IDisposable
    {
        /// <summary>
        /// Only the animation test sets this, so null tells Dispose there is no folder or asset
        /// path to clean up.
        /// </summary>
        private string assetsDir;

        public InputAndAnimationTests()
        {
            InputDriver.ReleaseAll();
            Engine.Reset();
        }

        public void Dispose()
        {
            InputDriver.ReleaseAll();
            Engine.Reset();
            if (assetsDir != null)
            {
                // The asset root is cleared before its folder is deleted so that no later load
                // resolves against a path that no longer exists.
                AssetsRoot.Path = null;
                Directory.Delete(assetsDir, true);
            }
        }

        [Fact]
        public void PressedKeyReachesTheHandlerAScreenRegistered()
        {
            // The input manager object is created before the screen registers handlers, and its
            // Instance is read at the end for the input mode.
            new GameObject("CustomInputManager").AddComponent<CustomInputManager>();
            var screen = new GameObject("Screen").AddComponent<HotkeyTestScreen>();
            int confirms = 0;
            var moveUp = new List<bool>();
            screen.OnButton(HotkeyDefine.Confirm, () => confirms++);
            screen.OnBool(HotkeyDefine.MoveUp, b => moveUp.Add(b));

            // A quick press and release of the confirm key is one button press.
            InputDriver.Press("<Keyboard>/enter");
            // A press alone does not fire the button handler. The count only moves on release, and
            // the check allows more than one call.
            Assert.Equal(0, confirms);
            InputDriver.Release("<Keyboard>/enter");
            Assert.True(confirms >= 1);

            // Both the W key and the up arrow report MoveUp as down, then up.
            InputDriver.Press("<Keyboard>/upArrow");
            Assert.NotEmpty(moveUp);
            Assert.True(moveUp[moveUp.Count - 1]);
            InputDriver.Release("<Keyboard>/upArrow");
            Assert.False(moveUp[moveUp.Count - 1]);
            // Clearing the list means the W key's checks see only its own events.
            moveUp.Clear();
            InputDriver.Press("<Keyboard>/w");
            Assert.NotEmpty(moveUp);
            Assert.True(moveUp[moveUp.Count - 1]);
            InputDriver.Release("<Keyboard>/w");
            Assert.False(moveUp[moveUp.Count - 1]);
            Assert.Equal(InputMode.Keyboard, CustomInputManager.Instance.CurInputMode);
        }

        [Fact]
        public void AnimatorStateExitReachesRegistCallback()
        {
            // The GUID in "N" format (32 hex digits with no hyphens) gives each run its own
            // folder.
            assetsDir = Path.Combine(Path.GetTempPath(), "dradavio-anim-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(assetsDir, "Test"));
            // StartLogo lasts 0.1 s and then moves to Idle, which has no next state. The
            // behaviours entry is what the test without a controller lacks.
            File.WriteAllText(Path.Combine(assetsDir, "Test", "Logo.controller"),
                "{ \"states\": [ { \"name\": \"StartLogo\", \"length\": 0.1, \"next\": \"Idle\" }," +
                " { \"name\": \"Idle\", \"length\": 1.0, \"next\": null } ]," +
                " \"behaviours\": [\"AnimatorStateBehaviour\"] }");
            AssetsRoot.Path = assetsDir;
            var controller = Addressables.LoadAssetAsync<RuntimeAnimatorController>("Assets/Test/Logo.controller").WaitForCompletion();

            var animator = new GameObject("Ani").AddComponent<Animator>();
            animator.runtimeAnimatorController = controller;
            var exited = new List<string>();
            var entered = new List<string>();
            AnimatorStateBehaviour.Regist(animator, AnimatorStateBehaviour.StateType.OnStateExit, (info, layer) =>
            {
                exited.Add(info.IsName("StartLogo") ? "StartLogo" : info.IsName("Idle") ? "Idle" : "?");
            });
            animator.Regist(AnimatorStateBehaviour.StateType.OnStateEnter, (info, layer) =>
            {
                entered.Add(info.IsName("StartLogo") ? "StartLogo" : info.IsName("Idle") ? "Idle" : "?");
            });

            // 0.1 s at 60 frames a second: a few frames more than six let the state end.
            for (int i = 0; i < 10; i++)
            {
                Engine.Step();
            }

            // Ten steps at 60 frames a second come to about 0.17 s, well short of Idle's 1.0 s, so
            // only StartLogo exits.
            Assert.Equal(new[] { "StartLogo" }, exited);
            Assert.Equal(new[] { "StartLogo", "Idle" }, entered);
            Object.Destroy(animator.gameObject);
        }

        [Fact]
        public void AnimatorWithoutTheBehaviourNeverCallsBack()
        {
            // This animator gets no controller, so nothing carries the behaviour, and the callback
            // registered below stays silent through five steps.
            var animator = new GameObject("Ani").AddComponent<Animator>();
            bool called = false;
            AnimatorStateBehaviour.Regist(animator, AnimatorStateBehaviour.StateType.OnStateExit, (info, layer) => called = true);
            for (int i = 0; i < 5; i++)
            {
                Engine.Step();
            }
            Assert.False(called);
        }
    }
}
