/*
 * Builds actors from their CSV rows. A generic helper fills in stats and HP, then the public
 * method attaches map functions by skill name and announces the new actor. Player rows are
 * registered through Player.SetPlayer and get collision damage, and elite or boss rows get a timed
 * speed-up. CreateActorAndAdd passes the result to ActorManager, whose after-add callback runs
 * only once the map scene reports the actor as placed.
 */
using System;
using Swift;

namespace Dradavio
{
    public class ActorFactory : SingletonObj<ActorFactory>
    {
        public Actor CreateActor(int tid, float x, float y, Action<Actor> ActorCreateDone = null)
        {
            CsvActor csvActor = CsvManager.Instance.GetCsvActor(tid);
            Actor actor = null;
            //create Actor, no need to add to map
            if (csvActor.is_player)
            {
                actor = CreateActor<Player>(csvActor, x, y);
                Player.SetPlayer(actor as Player);
                var actorMapFuncs = SingletonObj<SkillFactory>.I.CreateMapFuncSkill("CollisionDamageFuncs", actor);
                actor.AddActorMapFuncs(actorMapFuncs as MapActorFuncs);
            }
            else
            {
                actor = CreateActor<Actor>(csvActor, x, y);
            }
            //add map actorfuncs
            if (csvActor.GetListFuns != null)
            {
                foreach (var skillName in csvActor.GetListFuns)
                {
                    // Entries that parse as integers are skipped instead of being treated as skill
                    // names.
                    if (int.TryParse(skillName, out int value))
                            continue;
                    var skillNode = SingletonObj<SkillFactory>.I.CreateMapFuncSkill(skillName, actor);
                    if (skillNode is MapActorFuncs mapActorFuncs)
                    {
                        // The function is attached to its Owner rather than directly to actor, and
                        // a result of any other type is only logged.
                        mapActorFuncs.Owner.AddActorMapFuncs(mapActorFuncs);
                    }
                    else
                    {
                        UnityEngine.Debug.LogError("error MapActorFuncs type "+ skillName);
                    }
                }
            }
            if (ActorExt.IsEliteOrBoss(csvActor))
            {
                var speedUpByTimeFunc = SingletonObj<SkillFactory>.I.CreateMapFuncSkill("MonsterSpeedUpByTime", actor);
                actor.AddActorMapFuncs(speedUpByTimeFunc as MapActorFuncs);
            }
            // The caller's callback runs before the creation event is broadcast and before any map
            // insertion.
            ActorCreateDone?.Invoke(actor);
            SingletonObj<EventHub>.I.NotifyAfterCreateActor(actor);
            return actor;
        }

        public Actor CreateActorAndAdd(int tid, float x, float y, Action<Actor> ActorCreateDone = null, Action<Actor> afterAddToMap = null)
        {
            var ct = CreateActor(tid, x, y, ActorCreateDone);
            SingletonObj<ActorManager>.I.AddActor(ct, afterAddToMap);
            return ct;
        }

        string CreateToken()
        {
            return System.Guid.NewGuid().ToString();
        }

        T CreateActor<T>(CsvActor csvActor, float x, float y)
            where T : Actor, new()
        {
            // 例如，创建一个Actor实例，并设置默认值
            Player player = Player.GetPlayer();
            T actor = new T();
            actor.TID = csvActor.tid;
            actor.Pos = new Pos(x, y);
            actor.Type = csvActor.type;
            // Each actor gets a fresh GUID string, which GetActorByToken later matches against.
            actor.UID = CreateToken();
            // CSV ranges and speed are stored in hundredths, so 350 becomes 3.5.
            actor.AttackRange = csvActor.attack_range / 100f;
            actor.SightRange = csvActor.sight_range / 100f;
            actor.EscapeRange = csvActor.escape_range / 100f;
            actor.SpeedBase = csvActor.move_speed / 100f;
            if (player != null && player.EndlessMode && !(actor is Player) && actor.Csv.type == ActorType.Unit)
            {
                // Integer division by 5 makes the bonus rise in steps: a step count of 2 with
                // EndlessMonsterSpeedUp 10 gives 20, which is added below as 0.2.
                int addSpeed = MU.SetMin(player.CurLevelCount - 15, 0) / 5 * GameConfig.Instance.EndlessMonsterSpeedUp;
                actor.ExtraSpeedAddScale += addSpeed / 100f;
            }
            actor.Team = csvActor.Team;
            int maxhp = csvActor.hp;
            // 额外生命值设置
            if (player != null && !(actor is Player) && actor.Csv.type == ActorType.Unit)
            {
                bool changeHpByLevel = false;
                // Listeners may rewrite maxhp and set changeHpByLevel to claim it. Only when none
                // does are non-Normal monsters scaled by the level's hp_scale percentage, so 1000
                // HP at hp_scale 150 becomes 1500.
                SingletonObj<EventHub>.I.NotifyOnCreatActorWithMaxHP(csvActor, ref maxhp, ref changeHpByLevel);
                if (!changeHpByLevel)
                {
                    if (csvActor.monstertype != MonsterType.Normal)
                    {
                        if (player.CurCsvLevel != null)
                        {
                            maxhp = (int)((maxhp / 100f) * player.CurCsvLevel.hp_scale);
                        }
                    }
                }
            }
            // HP starts equal to the final max.
            actor.HP = maxhp;
            actor.MaxHP = maxhp;
            if (actor is Player player1 && csvActor.is_player)
            {
                player1.Shell = csvActor.shell;
            }
            return actor;
        }
    }
}
