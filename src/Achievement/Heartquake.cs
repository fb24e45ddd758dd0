/*
 * Completes on any boss kill made while the player is at exactly 1 HP; the boss ID is ignored.
 */
using System.Collections.Generic;

namespace Dradavio.Achievement {
    public class Heartquake : Achievement {

        public override List<AchievementCheck> CheckPoints {
            get;
        } = new List<AchievementCheck> {
            AchievementCheck.BossKill,
        };

        public override bool CheckOnBossKill(int id) {
            return Player.GetPlayer().HP == 1;
        }
    }
}
