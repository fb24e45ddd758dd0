// The start: does the Unity player's part for the boot scene, no more. It builds the boot scene's objects
// with their references set (as Unity deserializes a scene), wakes them, steps the frame loop until the game
// calls Application.Quit() or the given --frames run out, then quits the way Unity does (OnApplicationQuit).
using System;
using System.Collections.Generic;
using System.Reflection;
using Dradavio;
using UnityEngine;
using UnityEngine.EventSystems;
using StandIn;

namespace Host
{
    public static class Program
    {
        public const int DefaultFrames = 36000;

        public static int Main(string[] args)
        {
            // No network here: unless told otherwise, the game's servers are the local stand-ins (ClientCfg's setting).
            if (Environment.GetEnvironmentVariable("DRADAVIO_LOCAL_SERVERS") == null)
            {
                Environment.SetEnvironmentVariable("DRADAVIO_LOCAL_SERVERS", "1");
                Environment.SetEnvironmentVariable("DRADAVIO_NTP_PORT", Environment.GetEnvironmentVariable("DRADAVIO_NTP_PORT") ?? "12300");
            }
            if (ClientCfg.LOCAL_SERVERS)
            {
                BugReportServer.Start();
                NtpServer.Start(ClientCfg.NTP_PORT);
            }
            int frames = DefaultFrames;
            for (int i = 0; i < args.Length - 1; i++)
            {
                if (args[i] == "--frames")
                {
                    frames = int.Parse(args[i + 1]);
                }
            }
            BootScene.Load();
            int ran = Engine.Run(frames);
            Engine.Quit();
            Console.WriteLine($"host: ran {ran} frames");
            return 0;
        }
    }

    /// <summary>The boot scene's objects, each holding its scene scripts, built as Unity loads the scene.</summary>
    public static class BootScene
    {
        public static void Load()
        {
            var live = new List<GameObject>();
            // MapRoot holds no scripts: it is active before the scripts wake, so GameObject.Find sees it.
            GameObject mapRoot = SceneObjects.Create("MapRoot");
            GameObject keep = SceneObjects.Create("DontDestoryMapSceenTrans");
            keep.transform.SetParent(mapRoot.transform, false);
            SceneObjects.Create("Effect").transform.SetParent(keep.transform, false);
            live.Add(Instantiate(mapRoot));
            GameObject driver = SceneObjects.Create("GameDriver", typeof(GameDriver));
            AddCanvas(driver, "GeneralCanvasTrans");
            AddCanvas(driver, "TipCanvasTrans");
            live.Add(Instantiate(driver));
            GameObject mapSceneManager = SceneObjects.Create("MapSceneManager", typeof(MapSceneManager));
            AddCanvas(mapSceneManager, "LevelTransCanvas");
            live.Add(Instantiate(mapSceneManager));
            live.Add(Spawn("SoundManager", typeof(SoundManager)));
            live.Add(Spawn("CustomInputManager", typeof(CustomInputManager)));
            live.Add(Spawn("BugReporter", typeof(BugReporter)));
            live.Add(Spawn("Main Camera", typeof(Camera), typeof(Camera2D)));
            live.Add(Spawn("UIDropItemIndicate", typeof(RectTransform), typeof(UIDropItemIndicate)));
            live.Add(Spawn("EventSystem", typeof(EventSystem)));
            live.Add(Spawn("DebugPanel", typeof(RectTransform), typeof(DebugPanel)));
            // As in Unity, every scene object exists before any wakes; GameDriver wakes first, since the
            // other scene scripts register with it in their Awake.
            foreach (GameObject go in live)
            {
                go.SetActive(true);
            }
        }

        /// <summary>The scene's canvases: the child that a scene script's field names holds a Canvas.</summary>
        private static void AddCanvas(GameObject owner, string child)
        {
            GameObject canvas = owner.transform.Find(child).gameObject;
            canvas.AddComponent<Canvas>();
            // A Canvas sits on a RectTransform, which takes the plain Transform's place: the field points at it.
            foreach (MonoBehaviour script in owner.GetComponents<MonoBehaviour>())
            {
                FieldInfo field = script.GetType().GetField(child, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                field?.SetValue(script, canvas.transform);
            }
        }

        private static GameObject Spawn(string name, params Type[] components)
        {
            return Instantiate(SceneObjects.Create(name, components));
        }

        /// <summary>A live, still inactive copy of a scene object, under its scene name.</summary>
        private static GameObject Instantiate(GameObject asset)
        {
            asset.SetActive(false);
            GameObject live = UnityEngine.Object.Instantiate(asset);
            live.name = asset.name;
            return live;
        }
    }
}
