/*
 * Measures real elapsed seconds per key object: Log stamps the current time, and Take returns the
 * time since the last stamp and restarts it. Regist makes each game start stamp the player.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dradavio
{
    public static class TimerUtils
    {
        public static void Regist()
        {
            EventHub.I.OnStartGame += OnStartGame;
        }

        private static void OnStartGame(Player p)
        {
            Log(p);
        }

        private static Dictionary<object, double> _data = new ();

        public static void Log(object obj)
        {
            _data[obj] = Time.realtimeSinceStartupAsDouble;
        }
        
        public static double Take(object obj)
        {
            // A key that was never logged returns 0 and is not stamped.
            double result = 0;
            if (_data.TryGetValue(obj, out var d))
            {
                _data[obj] = Time.realtimeSinceStartupAsDouble;
                result     = Time.realtimeSinceStartupAsDouble - d;
            }
            return result;
        }
    }
}
