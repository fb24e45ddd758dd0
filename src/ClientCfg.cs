/*
 * Holds process-wide client settings: the target platform, where save data lives, server overrides
 * taken from environment variables, and the launch arguments grouped by flag. The
 * environment-backed properties read their variable again on every access, while CommandLineArgs
 * is parsed once and cached.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Steamworks;
using UnityEngine;

namespace Dradavio
{
    /// <summary>
    /// 静态设置池
    /// </summary>
    public static class ClientCfg
    {
        public static string PLATFORM = "STEAM";
        public const string STEAM = "STEAM";
        public const string EDITOR = "EDITOR";
        public const string SWITCH = "SWITCH";

        // Servers on this machine instead of the fixed remote ones: DRADAVIO_LOCAL_SERVERS=1 sends bug reports
        // and time queries to 127.0.0.1; DRADAVIO_NTP_PORT sets the time servers' port (default 123).
        public static bool LOCAL_SERVERS => Environment.GetEnvironmentVariable("DRADAVIO_LOCAL_SERVERS") == "1";
        /// <summary>
        /// Unset or non-numeric values such as abc fail TryParse and fall back to 123.
        /// </summary>
        public static int NTP_PORT => int.TryParse(Environment.GetEnvironmentVariable("DRADAVIO_NTP_PORT"), out int port) ? port : 123;
        
        
        public static string PERSISTENT_PATH
        {
            get
            {
                switch (PLATFORM)
                {
                    // Saves go under a per-account subfolder, so two Steam accounts on one machine
                    // keep separate data; the folder is created on first use, and the Steam call
                    // runs on every read.
                    case STEAM:
                        // 使用用户的steam账号存储游戏存档
                        uint steamId = SteamUser.GetSteamID().GetAccountID().m_AccountID;
                        string steamPath = $"{Application.persistentDataPath}/{steamId}";
                        if (!Directory.Exists(steamPath))
                        {
                            Directory.CreateDirectory(steamPath);
                        }
                        return steamPath;
                    default:
                        return Application.persistentDataPath;
                }
            }
            
        }

        static string[] commandLineArgs;
        public static string[] CommandLineArgs
        {
            get
            {
                // Parsed only on the first read; later reads return the cached array.
                if (commandLineArgs == null)
                {
                    var rawArgs = Environment.GetCommandLineArgs();
                    var list = new List<string>();
                    string cur = null;
                    // Example: game.exe -map big world -debug gives the two entries "-map big
                    // world" and "-debug"; game.exe is dropped because no flag comes before it.
                    foreach (var arg in rawArgs)
                    {
                        if (arg.StartsWith("-", StringComparison.Ordinal))
                        {
                            // 是参数名，先把当前参数推入 list，再开始重新拼
                            if (cur != null)
                                list.Add(cur);
                            cur = arg;
                        }
                        else
                        {
                            // 不是参数名，就是属于之前的参数值，拼接起来
                            if (cur != null)
                                cur += " " + arg;
                        }
                    }
                    // Pushes the last flag, since no later flag arrives to push it inside the
                    // loop.
                    if (cur != null)
                        list.Add(cur);
                    commandLineArgs = list.ToArray();
                }
                return commandLineArgs;
            }
        }
    }
}
