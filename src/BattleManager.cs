/*
 * Applies battle outcomes raised through the event hub: Init subscribes the handlers, fetches the
 * player, random and level managers, and registers a per-frame update. Damage to the player is
 * soaked first by temporary shell, then by shell, and only the rest comes off HP, while other
 * actors lose HP directly. A typed monster's death can spawn a skill chest and a cell pickup and
 * adds to kill statistics. Each frame, far-off normal enemies are removed, and the player's
 * DeathRingEffecting flag, shared by three handlers, decides when the boss death ring is added or
 * taken away.
 */
using System.Collections.Generic;
using System.Linq;
using Dradavio.Achievement;
using Swift;

namespace Dradavio
{
    public class BattleManager : Component, IUpdate
    {
        /// <summary>
        /// Resolved on every access, so it reflects whatever Player.GetPlayer returns at that
        /// moment.
        /// </summary>
        private Player Player => Player.GetPlayer();
        private PlayerManager PM;
        private RandomManager RM;
        private LevelManager LM;
        /// <summary>
        /// Buffer for RemoveEnemiesFarAway: actors are gathered while GetAllActor is scanned and
        /// removed only after the scan, so RemoveActor is not called mid-enumeration. It is cleared
        /// after each pass, so the same list serves every frame.
        /// </summary>
        private List<Actor> waitForRemove = new List<Actor>();

        public override void Init()
        {
            base.Init();

            EventHub.I.OnExcuteDamageResult += OnExcuteDamageResult;
            EventHub.I.OnExcuteHealResult += OnExcuteHealResult;
            EventHub.I.AfterActorDied += CheckChestRewardAfterActorDied;
            EventHub.I.AfterActorDied += DataStat_MonsterKilled;
            EventHub.I.OnRemoveActor += OnRemoveActor;
            EventHub.I.OnBattleEndLogic += OnBattleEndLogic;
            EventHub.I.OnBossFormation += OnBossFormation;
            PM = GetCom<PlayerManager>();
            RM = GetCom<RandomManager>();
            LM = GetCom<LevelManager>();
            
            GameDriver.I.RegUpdate(this, true);
        }

        public void OnUpdate(float deltaTime)
        {
            RemoveEnemiesFarAway();
        }
        
        // 伤害计算后 对生物造成伤害
        void OnExcuteDamageResult(DamageCalcResult r)
        {
            if (r.Damaged.IsDead())
            {
                return;
            }

            // Listeners hear the result only for living targets, and before any shell or HP is
            // touched.
            EventHub.I.NotifyOnBeforeExecuteDamageResult(r);

            if (r.Damaged is Player player)
            {
                // Example: damage 50 against TempShell 20 and Shell 10 uses up all 20 temporary
                // shell, leaving 30, then all 10 shell, leaving 20 for HP. Damage equal to or
                // below a layer's value is fully absorbed by that layer and returns before HP is
                // reached.
                int finalDamage = r.Damage;
                if(player.TempShell>0)
                {
                    if(finalDamage>player.TempShell)
                    {
                        finalDamage -= player.TempShell;
                        PM.LoseTempShell(player.TempShell);
                    }
                    else
                    {
                        PM.LoseTempShell(finalDamage);
                        return;
                    }  
                }
                if (player.Shell > 0)
                {
                    if(finalDamage>player.Shell)
                    {
                        finalDamage -= player.Shell;
                        PM.LoseShell(player.Shell);
                    }
                    else 
                    {
                        PM.LoseShell(finalDamage);
                        return;
                    }
                }
                ActorManager.I.ActorLoseHP(player, finalDamage);
            }
            else
            {
                // Other actors have no shell layers here; the full damage goes to HP, and the
                // result itself is passed along.
                ActorManager.I.ActorLoseHP(r.Damaged, r.Damage, false, r);
            }
        }

        // 血量、护盾更新
        void OnExcuteHealResult(HealCalcResult r)
        {
            if (r.Healed.IsDead())
            {
                return;
            }

            r.Healed.HP += r.Heal;
        }

        void CheckChestRewardAfterActorDied(Actor actor)
        {
            // Default-type monsters, deaths after the level is finished, and deaths in training
            // mode drop nothing.
            if (actor.Csv.monstertype == MonsterType.Default || LevelManager.I.CurrentLevelFinished)
            {
                return;
            }

            if (LM.OnTrainMode)
            {
                return;
            }
            //随机一下是否有大宝箱掉落
            if (RM.CheckSkillNodeDrop(Player, actor.Csv.monstertype))
            {
                // First throws on an empty sequence, so a passing drop check relies on at least
                // one skill node being available. The chest template is 1030 plus the node quality
                // minus one, e.g. a quality whose integer value is 2 spawns template 1031.
                var node = RandomManager.Instance.GetRandomSkillNode(Player).First();
                var q = node.CsvSkillNode.quality;
                SingletonObj<ActorFactory>.I.CreateActorAndAdd(1030 + (int)q - 1, actor.Pos.x, actor.Pos.y, (chest) =>
                {
                    var rewardBox = chest.MapFuncs.First(s => s is OrganBoxReward) as OrganBoxReward;
                    rewardBox.SetReward(node);
                });
            }

            int dropCell = actor.Csv.drop_cell;
            if (Player.NoCellDrop)
            {
                dropCell = 0;
            }
            if (dropCell > 0)
            {
                UITutorial.AutoShowUI(TutorialKey.DropedCells);
                var q = MU.SetMax((int)actor.Csv.monstertype, 3);
                // Cell drops are decided apart from the chest roll, so one death can yield both.
                // The cells are credited to the player inside the creation callback, together with
                // setting the count on the spawned pickup; the template is 1040 plus the MU.SetMax
                // result minus one.
                SingletonObj<ActorFactory>.I.CreateActorAndAdd(1040 + q - 1, actor.Pos.x, actor.Pos.y, (chest) =>
                {
                    PlayerManager.I.AddRemainedCell(Player, dropCell);
                    var comp = chest.MapFuncs.First(s => s is CellRewward) as CellRewward;
                    comp.SetCellCount(dropCell);
                });
            }
        }

        void DataStat_MonsterKilled(Actor actor)
        {
            // Default monsters return before any statistic or achievement check. Normal and Elite
            // add one kill; Boss and EpicBoss add one kill and one boss kill. A type the switch
            // does not list adds no statistic but still reaches the achievement checks below.
            switch (actor.Csv.monstertype)
            {
                case MonsterType.Default:
                {
                    return;
                }
                case MonsterType.Normal:
                case MonsterType.Elite:
                {
                    AchievementManager.Instance.AddDataStatValue(DataStatType.MonsterKilled, 1);
                    break;
                }
                case MonsterType.Boss:
                case MonsterType.EpicBoss:
                {
                    AchievementManager.Instance.AddDataStatValue(DataStatType.MonsterKilled, 1);
                    AchievementManager.Instance.AddDataStatValue(DataStatType.BossKilled, 1);
                    break;
                }
            }
            AchievementManager.Instance.CheckOnMonsterKill(actor.TID);
            if (actor.Csv.monstertype == MonsterType.Boss || actor.Csv.monstertype == MonsterType.EpicBoss)
            {
                AchievementManager.Instance.CheckOnBossKill(actor.TID);
            }
        }

        void RemoveEnemiesFarAway()
        {
            if (LevelManager.I.OnTrainMode)
            {
                return;
            }
            //如果玩家距离位置太远,直接全部清除
            Player player = Player.GetPlayer();
            if (player is null || player.Map is null)
            {
                return;
            }

            foreach (var actor in player.Map.GetAllActor)
            {
                // Only Normal-type enemies beyond GameConfig's RemoveDistance are culled; every
                // other monster type stays at any distance.
                if (player.IsEnemy(actor) && actor.Csv.monstertype == MonsterType.Normal 
                                          && actor.Pos.Distance(player.Pos) > GameConfig.Instance.RemoveDistance)
                {
                    waitForRemove.Add(actor);
                }
            }

            foreach (var actor in waitForRemove)
            {
                ActorManager.I.RemoveActor(actor, "FarAway");
            }

            waitForRemove.Clear();
        }
        
        void OnBattleEndLogic()
        {
            Player.GetPlayer().DeathRingEffecting = false;
            EventHub.I.NotifyForceRemoveDeathRing();
        }
        
        void OnBossFormation()
        {
            // The flag keeps a repeated boss formation from adding a second ring while one is
            // active.
            if (Player.GetPlayer().DeathRingEffecting == false)
            {
                Player.GetPlayer().DeathRingEffecting = true;
                EventHub.I.NotifyAddDeathRing();
            }
        }

        void OnRemoveActor(Actor actor, string r)
        {
            // Only a boss removal can end the ring. If the level is finished, the ring is
            // force-removed; otherwise it is removed normally, and only once no Boss or EpicBoss
            // actor is left on the player's map.
            if (actor.Csv.monstertype == MonsterType.Boss || actor.Csv.monstertype == MonsterType.EpicBoss)
            {
                if (Player.GetPlayer().DeathRingEffecting)
                {
                    //1.玩家死亡
                    //2.boss死亡
                    if (LevelManager.I.CurrentLevelFinished)
                    {
                        Player.GetPlayer().DeathRingEffecting = false;
                        EventHub.I.NotifyForceRemoveDeathRing();
                    }
                    else
                    {
                        var bossAlive = Player.GetPlayer().Map.GetAllActor.Find(a => 
                                        a.Csv.monstertype == MonsterType.Boss || 
                                        a.Csv.monstertype == MonsterType.EpicBoss);
                        if (bossAlive == null)
                        {
                            Player.GetPlayer().DeathRingEffecting = false;
                            EventHub.I.NotifyRemoveDeathRing();
                        }
                    }
                }
            }
        }
    }
}
