/*
 * Checks that EventHub notifications reach their subscribers. A start-game notice on the shared
 * hub reaches TimerUtils. Private hubs show that the battle-start events fire in a fixed order and
 * that a ref handler can change the caller's flag.
 */
using System.Collections.Generic;
using System.Reflection;
using Dradavio;
using Xunit;

namespace Game.Tests
{
    public class EventHubTests
    {
        /// <summary>
        /// TimerUtils.Regist subscribes OnStartGame; NotifyStartGame makes it start timing the player.
        /// </summary>
        [Fact]
        public void NotifyStartGameReachesTimerUtils()
        {
            // Reads TimerUtils' private static dictionary by reflection. The same dictionary
            // object is checked before and after the notice, so the player's new key shows without
            // reading the field again.
            var timings = (Dictionary<object, double>)typeof(TimerUtils)
                .GetField("_data", BindingFlags.NonPublic | BindingFlags.Static)
                .GetValue(null);
            var player = new Player();
            TimerUtils.Regist();
            Assert.False(timings.ContainsKey(player));

            EventHub.I.NotifyStartGame(player);

            Assert.True(timings.ContainsKey(player));
        }

        /// <summary>
        /// A hub of its own, so the game's subscribers on EventHub.I are not called.
        /// </summary>
        [Fact]
        public void LevelBattleStartRaisesItsEventsInOrder()
        {
            var hub = new EventHub();
            var order = new List<string>();
            hub.OnBattleStart_LoadLevelFirst += () => order.Add("LoadLevelFirst");
            hub.OnBattleStarWithLevel += () => order.Add("StarWithLevel");
            hub.OnBattleStart += d => order.Add("Start");
            hub.OnBattleStart_Last += d => order.Add("Last");

            hub.NotifyBattleStartWithLevel(null);
            hub.NotifyBatleStartWithOutLevel(null);

            // The with-level call raises all four events and the without-level call raises only
            // the last two, so a change in either order breaks these six entries.
            Assert.Equal(new[] { "LoadLevelFirst", "StarWithLevel", "Start", "Last", "Start", "Last" }, order);
        }

        [Fact]
        public void RefHandlersCanVetoDeath()
        {
            var hub = new EventHub();
            hub.DlgInterceptDie += (Actor a, ref bool die) => die = false;
            bool canDie = true;

            // The flag goes by ref, so the handler's false is seen here after the call.
            hub.NotifyOnCheckInterceptDie(null, ref canDie);

            Assert.False(canDie);
        }
    }
}
