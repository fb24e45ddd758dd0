// Stand-in for UnityEngine (Unity engine): PlayerPrefs. Holds only what src/ calls.
// Values are kept in persistentDataPath/PlayerPrefs.json, written on every change and on Save.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Integer preferences sit in one locked dictionary, read from the file on the first call after
    /// start or DropCache; a missing or unreadable file gives an empty set. Each SetInt rewrites
    /// the file through a temporary copy, unlike Unity, which writes to disk only on Save and at
    /// quit.
    /// </summary>
    public static class PlayerPrefs
    {
        private const string FileName = "PlayerPrefs.json";

        private static readonly object s_Lock = new object();
        private static Dictionary<string, int> s_Ints;
        private static string s_Path;

        public static void SetInt(string key, int value)
        {
            lock (s_Lock)
            {
                Load();
                s_Ints[key] = value;
                Write();
            }
        }

        public static int GetInt(string key, int defaultValue)
        {
            lock (s_Lock)
            {
                Load();
                int v;
                return s_Ints.TryGetValue(key, out v) ? v : defaultValue;
            }
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static bool HasKey(string key)
        {
            lock (s_Lock)
            {
                Load();
                return s_Ints.ContainsKey(key);
            }
        }

        public static void Save()
        {
            lock (s_Lock)
            {
                Load();
                Write();
            }
        }

        /// <summary>Stand-in: forgets the loaded values, so the next call reads the file again (Engine.Reset).</summary>
        internal static void DropCache()
        {
            lock (s_Lock)
            {
                s_Ints = null;
                s_Path = null;
            }
        }

        private static void Load()
        {
            if (s_Ints != null)
            {
                return;
            }
            s_Path = Path.Combine(Application.persistentDataPath, FileName);
            s_Ints = new Dictionary<string, int>();
            try
            {
                if (File.Exists(s_Path))
                {
                    Dictionary<string, int> read = JsonSerializer.Deserialize<Dictionary<string, int>>(File.ReadAllText(s_Path));
                    if (read != null)
                    {
                        s_Ints = read;
                    }
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("PlayerPrefs: could not read " + s_Path + ": " + e.Message);
            }
        }

        private static void Write()
        {
            try
            {
                string tmp = s_Path + ".tmp";
                File.WriteAllText(tmp, JsonSerializer.Serialize(s_Ints));
                File.Move(tmp, s_Path, true);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("PlayerPrefs: could not write " + s_Path + ": " + e.Message);
            }
        }
    }
}
