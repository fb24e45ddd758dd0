/*
 * Several achievements, each naming the AchievementCheck events it listens to and returning true
 * from the matching CheckOn method to be finished. Some keep per-game state that is cleared
 * through ResetPoints. Two abstract bases take a threshold from their subclasses: levels reached
 * in an endless game at its end, and distinct characters that cleared on difficulty Five, read
 * from a DataStat list.
 */
using System.Collections.Generic;
using System;

namespace Dradavio.Achievement {
    public class SavageStrike : Achievement {

        public override List<AchievementCheck> CheckPoints {
            get;
        } = new List<AchievementCheck> {
            AchievementCheck.NodeUpdated,
        };
        public override bool CheckOnNodeUpdated() {
            var player = Player.GetPlayer();
            var brains = player.Brains;
            // Fewer than four brains can never reach the count below, so the walk is skipped.
            if (brains.Count < 4)
                return false;
            // num is declared outside the loop, so it accumulates over all brains. stop is fresh
            // for each brain and becomes true after the callback's first run, which is what the
            // last delegate reports.
            int num = 0;
            foreach (BrainNode item in brains ) {
                bool stop = false;
                item.ForeachNodeFromParent(node => {
                    num++;
                    stop = true;
                }, false, node => {
                    return node.CsvSkillNode.node_type == (int)NodeType.Star;
                }, () => {
                    return stop;
                });
                if (num >= 4)
                    return true;

            }
            return false;
        }
    }

    public class MasterReseacher : ClearGameOnDifficulty {
        public override Difficulty Difficulty {
            get;
        } = Difficulty.Five;
    }


    public class Onewithnothing : Achievement {

        /// <summary>
        /// Any NewBrain purchase during the current game sets this, and Reset clears it at
        /// GameStart, so a purchase disqualifies only that run.
        /// </summary>
        private bool Purchased = false;
        public override List<AchievementCheck> CheckPoints {
            get;
        } = new List<AchievementCheck> {
            AchievementCheck.BattlePurchase,
            AchievementCheck.GameCleared,
        };
        public override List<AchievementReset> ResetPoints {
            get;
        } = new List<AchievementReset> {
            AchievementReset.GameStart,
        };

        public override bool CheckOnBattlePurchase(int id) {
            if (CsvManager.Instance.GetCsvBattlePurchase(id).PurchaseType == PurchaseType.NewBrain)
                Purchased = true;
            // Always false, because a purchase only records state; finishing is decided when the
            // game is cleared.
            return false;
        }

        public override bool CheckOnGameCleared() {
            if (Purchased)
                return false;
            // Clears below difficulty One never finish this achievement.
            return Player.GetPlayer().PlayerGameData.Difficulty >= Difficulty.One;
        }
        public override void Reset() {
            Purchased = false;
        }
    }

    public abstract class EndWithLevelInEndless : Achievement {
        abstract public int LevelCount {
            get;
        }

        public override List<AchievementCheck> CheckPoints {
            get;
        } = new List<AchievementCheck> {
            AchievementCheck.GameEnd,
        };

        public override bool CheckOnGameEnd() {
            var player = Player.GetPlayer();
            // With LevelCount 25, an endless game that ends after 25 finished levels qualifies,
            // and one that ends after 24 does not. Non-endless games never qualify.
            return player.EndlessMode && player.CurFinishedLevelCount >= LevelCount;
        }
    }

    public class WheelofLife : EndWithLevelInEndless {
        public override int LevelCount {
            get;
        } = 25;
    }

    public class LongJourney : EndWithLevelInEndless {
        public override int LevelCount {
            get;
        } = 35;
    }

    public class Masterpiece : ClearDifficultyFiveGameByDiffirentCharacter {
        public override int Num {
            get;
        } = 3;
    }
    abstract public class ClearDifficultyFiveGameByDiffirentCharacter : Achievement {
        abstract public int Num {
            get;
        }

        public override List<AchievementCheck> CheckPoints {
            get;
        } = new List<AchievementCheck> {
            AchievementCheck.StatUpdate,
        };

        public override DataStatType StatType {
            get;
        } = DataStatType.CharacterClearGameDifficutlyFive;

        public override bool CheckOnStatUpdate(DataStat dataStat) {
            // The list holds distinct character IDs that cleared at difficulty Five, so Num 3
            // needs three different characters.
            return dataStat.ValueList.Count >= Num;
        }

        public override int StatValue() {
            // Reads the same list through the manager, which creates the stat if it is absent.
            return AchievementManager.Instance.GetDataStatValueList(StatType).Count;
        }
    }
}
