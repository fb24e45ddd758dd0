// Harness/test side of the Addressables stand-in (not part of Unity): where addresses are looked up.
using System;
using UnityEngine.AddressableAssets;

namespace StandIn
{
    /// <summary>
    /// The folder that the address prefix "Assets/" stands for. Order: Path when a test/harness set it,
    /// else the environment variable DRADAVIO_ASSETS, else the folder "Assets" beside the running binaries
    /// (AppContext.BaseDirectory/Assets).
    /// </summary>
    public static class AssetsRoot
    {
        private static string s_Override;

        public static string Path
        {
            get
            {
                if (!string.IsNullOrEmpty(s_Override))
                {
                    return s_Override;
                }
                string env = Environment.GetEnvironmentVariable("DRADAVIO_ASSETS");
                if (!string.IsNullOrEmpty(env))
                {
                    return env;
                }
                return System.IO.Path.Combine(AppContext.BaseDirectory, "Assets");
            }
            set
            {
                s_Override = value;
                AddressableLoader.ClearCache();
            }
        }

        /// <summary>Forgets every loaded asset, so the next load reads the files again.</summary>
        public static void ClearCache()
        {
            AddressableLoader.ClearCache();
        }
    }
}
