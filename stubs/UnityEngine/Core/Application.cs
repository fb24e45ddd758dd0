// Stand-in for UnityEngine (Unity engine): Application. Holds only what src/ calls.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        /// <summary>Raised on the main thread for every message logged through Debug.</summary>
        public static event LogCallback logMessageReceived;

        private static string s_PersistentDataPath;

        [ThreadStatic]
        private static bool t_InLogHandler;

        /// <summary>
        /// The folder named by the environment variable UNITY_PERSISTENT_DATA_PATH when it is set,
        /// otherwise ~/.config/unity3d/Dradavio/Dradavio (Unity's Linux layout); created if missing.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                string env = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                string path;
                if (!string.IsNullOrEmpty(env))
                {
                    path = env;
                }
                else
                {
                    if (s_PersistentDataPath == null)
                    {
                        string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                        if (string.IsNullOrEmpty(home))
                        {
                            home = Path.GetTempPath();
                        }
                        s_PersistentDataPath = Path.Combine(home, ".config", "unity3d", "Dradavio", "Dradavio");
                    }
                    path = s_PersistentDataPath;
                }
                path = path.Replace('\\', '/').TrimEnd('/');
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>The Assets folder copied beside the binaries.</summary>
        public static string dataPath
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Assets").Replace('\\', '/'); }
        }

        public static int targetFrameRate { get; set; } = -1;

        /// <summary>Stops the frame loop after the current frame (StandIn.Engine.QuitRequested).</summary>
        public static void Quit()
        {
            StandIn.Engine.RequestQuit();
        }

        /// <summary>Prints the address instead of opening a browser.</summary>
        public static void OpenURL(string url)
        {
            Console.Out.WriteLine("[Application.OpenURL] " + url);
        }

        internal static void RaiseLogMessage(string condition, string stackTrace, LogType type)
        {
            LogCallback handler = logMessageReceived;
            if (handler == null || t_InLogHandler || !StandIn.Engine.IsMainThread)
            {
                return;
            }
            t_InLogHandler = true;
            try
            {
                handler(condition, stackTrace, type);
            }
            catch (Exception e)
            {
                try
                {
                    Console.Error.WriteLine("Exception in Application.logMessageReceived handler: " + e);
                }
                catch (Exception)
                {
                }
            }
            finally
            {
                t_InLogHandler = false;
            }
        }
    }
}
