using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Dradavio;
using StandIn;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// The engine stand-in is one global frame loop: tests that step it run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>Starts the game as the host does (the boot scene, then frames) and drives its screens.</summary>
    public static class GameBoot
    {
        /// <summary>One save folder for the test run: the game fixes its save paths on first use.</summary>
        public static readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "dradavio-tests-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Runs when the test assembly loads, before any test: every test (also those that never boot, such as the
        /// save tests) must see this folder and the local servers, since the game fixes its save paths on first use.
        /// </summary>
        [ModuleInitializer]
        internal static void Settings()
        {
            Directory.CreateDirectory(SaveFolder);
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", SaveFolder);
            // As the host does: the game's servers are local (bug reports to 127.0.0.1:4601, time from 127.0.0.1).
            if (Environment.GetEnvironmentVariable("DRADAVIO_LOCAL_SERVERS") == null)
            {
                Environment.SetEnvironmentVariable("DRADAVIO_LOCAL_SERVERS", "1");
                Environment.SetEnvironmentVariable("DRADAVIO_NTP_PORT", Environment.GetEnvironmentVariable("DRADAVIO_NTP_PORT") ?? "12300");
            }
        }

        /// <summary>Errors, exceptions and asserts logged since the last Start (message and stack).</summary>
        public static readonly List<string> Errors = new List<string>();

        /// <summary>A fresh process's start: the boot scene is loaded and runs until the start menu shows.</summary>
        public static UIStartGame Start()
        {
            Player.SetPlayer(null); // the last run's skills and buffs end while its game still runs
            Engine.Reset();
            // What a new process would not carry over: the event hub's subscribers, the game's other singletons
            // (a second AnimationStateEventHub.Init would double every animation event), the screen cache.
            typeof(SingletonObj<EventHub>).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            foreach (Type t in typeof(GameDriver).Assembly.GetTypes())
            {
                Type b = t.BaseType;
                if (b != null && b.IsGenericType && !b.ContainsGenericParameters && b.GetGenericTypeDefinition() == typeof(SingletonObj<>))
                {
                    b.GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
                }
            }
            typeof(AnimationDradavio.AnimationStatesManager).GetField("_ins", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            UIManager.Instance = new UIManager();
            GameSaveData.SetData(null);
            typeof(Application).GetField("logMessageReceived", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            Errors.Clear();
            Application.logMessageReceived += (message, stack, type) =>
            {
                if (type == LogType.Error || type == LogType.Exception || type == LogType.Assert)
                {
                    Errors.Add(message + "\n" + stack);
                }
            };
            Host.BootScene.Load();
            Assert.True(RunUntil(() => Active<UIStartGame>() != null, 600), "the start menu did not show");
            return Active<UIStartGame>();
        }

        /// <summary>A fresh install's saves: none (Steam account 0's folder emptied).</summary>
        public static void DeleteSaves()
        {
            string account = Path.Combine(SaveFolder, "0");
            if (Directory.Exists(account))
            {
                foreach (string f in Directory.GetFiles(account))
                {
                    File.Delete(f);
                }
            }
        }

        /// <summary>Quits the way Unity does at exit (OnApplicationQuit saves).</summary>
        public static void Quit()
        {
            Engine.Quit();
        }

        public static bool RunUntil(Func<bool> done, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (done())
                {
                    return true;
                }
                Engine.Step();
            }
            return done();
        }

        /// <summary>The shown (active) screen of type T, or null.</summary>
        public static T Active<T>() where T : UIContent
        {
            var screens = Field<System.Collections.Generic.Dictionary<string, UIMain>>(UIManager.Instance, "UIContainer");
            return screens.Values.OfType<T>().FirstOrDefault(ui => ui != null && ui.gameObject.activeInHierarchy);
        }

        /// <summary>A private field of a screen (its buttons are serialized private fields).</summary>
        public static T Field<T>(object owner, string name)
        {
            for (Type t = owner.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (f != null)
                {
                    return (T)f.GetValue(owner);
                }
            }
            throw new MissingFieldException(owner.GetType().Name, name);
        }

        /// <summary>A pointer click, as the event system delivers it.</summary>
        public static void Click(Button button)
        {
            button.OnPointerClick(new PointerEventData(EventSystem.current));
            Engine.Step();
        }
    }
}
