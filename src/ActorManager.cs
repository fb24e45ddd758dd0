/*
 * Handles the actor lifecycle and health rules: adding actors through events, healing and damage
 * with listener hooks, death with interception, and removal that strips buffs, map functions,
 * marks and player skills. Damage flows from ActorLoseHP to ActorForceLoseHp to ActorDie to
 * RemoveActor, and each stage lets EventHub listeners adjust or veto it. Lookups read the actor
 * list of a map scene by its ID.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Swift;

namespace Dradavio
{
    public class ActorManager : SingletonObj<ActorManager>
    {

        public PlayerManager PM => GameCore.I.Get<PlayerManager>();

        /// <summary>
        /// Holds a per-actor callback to run once the map scene confirms placement. An entry is
        /// kept even for a null callback, and re-adding an actor replaces its pending callback.
        /// </summary>
        private Dictionary<Actor, Action<Actor>> ActorAddDoneActionDic = new Dictionary<Actor, Action<Actor>>();

        public void AddActor(Actor actor, Action<Actor> afterDone = null)
        {
            ActorAddDoneActionDic[actor] = afterDone;
            SingletonObj<EventHub>.I.NotifyOnAddActor(actor);
        }

        public void AfterActorAddToMapFromMapScene(Actor actor)
        {
            // The entry is removed after invoking, so each callback fires at most once.
            if (ActorAddDoneActionDic.TryGetValue(actor, out var action))
            {
                action?.Invoke(actor);
                ActorAddDoneActionDic.Remove(actor);
            }
        }

        public void RemoveActor(Actor actor, string reason = "Die")
        {
            // Actors with no map are skipped entirely, including skill clearing and the removal
            // event.
            if (actor.Map == null)
                return;
            actor.State = ActorState.Dead;
            actor.Map.RemoveActor(actor);
            ClearAllSkills(actor);
            SingletonObj<EventHub>.I.NotifyOnRemoveActor(actor, reason);
        }

        public void ClearAllSkills(Actor actor)
        {
            // Each loop always takes index 0 and relies on the manager call removing that item
            // from the actor's list, or the loop would never end.
            while (actor.Buffs.Count > 0)
            {
                SingletonObj<BuffManager>.I.RemoveActorBuff(actor.Buffs[0]);
            }
            while (actor.MapFuncs.Count > 0)
            {
                SingletonObj<SkillManager>.I.RemoveMapFunc(actor.MapFuncs[0]);
            }
            while (actor.Marks.Count > 0)
            {
                SingletonObj<SkillManager>.I.RemoveMark(actor.Marks[0]);
            }
            if (actor is Player player)
            {
                PM.RemoveAllPotions();
                foreach (var s in player.Brains)
                {
                    // Brain nodes are not removed, only told to end their effects.
                    s.ForeachNodeFromParent(n => n.EndEffect());
                }
                while (player.CharacterTalentSkills.Count > 0)
                {
                    SingletonObj<SkillManager>.I.RemoveTalentSkill(player.CharacterTalentSkills[0]);
                }
                while (player.DailySkills.Count > 0)
                {
                    SingletonObj<SkillManager>.I.RemoveDailyCharacterSkill(player.DailySkills[0]);
                }
            }
        }

        public void ActorDie(Actor actor, Actor atker = null, SkillNode node = null)
        {
            if (actor.State == ActorState.Dead)
                return;
            // Marking the actor Dead before notifying means a repeat call from a listener returns
            // at the guard above.
            actor.State = ActorState.Dead; //角色死亡
            SingletonObj<EventHub>.I.NotifyOnActorDied(actor, atker, node);
            // Experience is granted before the intercept check, so an intercepted death still
            // gives exp.
            if (ActorExt.IsEnemy(actor, Player.GetPlayer()))
                PM.GetExp(actor.Csv.exp);

            bool canDie = true;
            SingletonObj<EventHub>.I.NotifyOnCheckInterceptDie(actor, ref canDie);
            if (canDie == false)
            {
                // An intercepted death revives the actor with 1 HP added and no regen effect.
                actor.State = ActorState.Alive;
                ForceAddHp(actor, 1, false);
                return;
            }
            string reason = "die";
            // In training mode a dead player ends the battle without a level result and is not
            // removed from the map.
            if (actor is Player && MapSceneManager.CurMapScene.IsTrainMode)
            {
                SingletonObj<EventHub>.I.NotifyBattleEndWithOutLevel();
                return;
            }
            RemoveActor(actor, reason);
            if (actor is Player)
            {
                SingletonObj<EventHub>.I.NotifyBattleEndWithLevel(false);
            }
            SingletonObj<EventHub>.I.NotifyAfterActorDied(actor);
        }

        public void ForceDie(Actor actor)
        {
            // Unlike ActorDie, this skips death events, experience and interception, and it
            // removes the player even in training mode.
            RemoveActor(actor, "Die");
            if (actor is Player)
            {
                if (MapSceneManager.CurMapScene.IsTrainMode)
                {
                    SingletonObj<EventHub>.I.NotifyBattleEndWithOutLevel();
                    return;
                }
                SingletonObj<EventHub>.I.NotifyBattleEndWithLevel(false);
            }
        }

        public void ActorAddMaxHP(Actor actor, int max, bool syncHP = false)
        {
            // The two-argument callers (shop, recovered purchases) run with no map: max HP only,
            // no heal, so no regen effect, which needs the map's effect root.
            // Actors locked to one max HP ignore increases once MaxHP is at least 1.
            if (actor.MaxHPIsOne && actor.MaxHP >= 1)
                return;
            actor.MaxHP += max;
            SingletonObj<EventHub>.I.NotifyActorAddMaxHP(actor, max);
            if (syncHP)
                ForceAddHp(actor, max, true);
        }

        public void ActorAddHP(Actor actor, int hp)
        {
            if (actor.CantAddHp)
                return;
            // Treatment scaling truncates toward zero, so 100 with ExTreatAddScale 0.25 gives 125.
            // BanTreat still sends 0 through ForceAddHp, so its events fire.
            hp = (int)(hp * (1 + actor.ExTreatAddScale));
            if (actor.BanTreat)
            {
                hp = 0;
            }
            ForceAddHp(actor, hp, true);
        }

        public void ForceAddHp(Actor actor, int hp, bool haseffect)
        {
            // Surplus over MaxHP is reported before capping: HP 90, MaxHP 100 and a heal of 25
            // report 15.
            int overfollowValue = actor.HP + hp - actor.MaxHP;
            if (overfollowValue > 0)
            {
                SingletonObj<EventHub>.I.NotifyOnOverfollowAddHP(actor, overfollowValue);
            }
            actor.HP = MU.SetMax(actor.HP + hp, actor.MaxHP);
            if (haseffect)
                SingletonObj<EventHub>.I.NotifyOnAddActorEffect(actor, "regenhp", false);
            // Listeners receive the requested amount, not the amount actually applied.
            SingletonObj<EventHub>.I.NotifyActorAddHP(actor, hp);
        }

        public void ActorLoseMaxHP(Actor actor, int max, bool syncHP)
        {
            actor.MaxHP -= max;
            // HP is checked against the already lowered max before any syncHP loss.
            actor.HP = MU.SetMax(actor.HP, actor.MaxHP);
            SingletonObj<EventHub>.I.NotifyActorLoseMaxHP(actor, max);
            if (syncHP)
                ActorLoseHP(actor, max, true);
        }

        public void ActorLoseHP(Actor actor, int hp, bool forecelose = false, DamageCalcResult calcResult = null)
        {
            int tempHp = hp;
            SingletonObj<EventHub>.I.NotifyBeforeActorLoseHP(actor, ref tempHp);
            Actor atker = null;
            SkillNode node = null;
            if (calcResult != null && calcResult.Wrap != null)
            {
                atker = calcResult.Wrap.attacker;
                node = calcResult.Wrap.SkillNode;
            }
            // forecelose ignores any change listeners made to tempHp and applies the original
            // amount.
            ActorForceLoseHp(actor, forecelose? hp : tempHp, atker, node);
        }

        public void ActorForceLoseHp(Actor actor, int hp, Actor atker = null, SkillNode node = null)
        {
            actor.HP = MU.SetMin(actor.HP - hp, 0);
            SingletonObj<EventHub>.I.NotifyActorLoseHP(actor, hp);
            if (actor is Player)
                SoundManager.Instance.PlaySE("hurt", true);
            if (actor.HP <= 0)
            {
                bool canDie = true;
                SingletonObj<EventHub>.I.NotifyBeforeActorDie(actor, ref canDie);
                // A veto here leaves the actor alive at its lowered HP, and ActorDie has its own
                // separate interception.
                if (canDie == false)
                    return;
                ActorDie(actor, atker, node);
            }
        }

        public List<Actor> GetSceenActors(string id)
        {
            if (!MapSceneManager.Instance.MapScenes.TryGetValue(id, out MapScene mapScene))
            {
                // Unknown scene IDs yield a new empty list instead of null.
                return new List<Actor>();
            }
            return mapScene.MapRoomData.GetAllActor;
        }

        public Actor GetActorByToken(string token)
        {
            Actor actor = null;
            if (MapSceneManager.CurMapScene == null)
                return null;
            var list = GetSceenActors(MapSceneManager.CurMapScene.ID);
            foreach (var item in list)
            {
                if (item.UID == token)
                {
                    return item;
                }
            }
            // This is still null when no actor in the current scene has a matching UID.
            return actor;
        }

        public Actor GetNearestActor(string mapSceneID, Pos pos, Predicate<Actor> filter = null)
        {
            var allActor = GetSceenActors(mapSceneID);
            float minDis = float.MaxValue;
            Actor res = null;
            foreach (var item in allActor)
            {
                if (filter != null && !filter(item))
                    continue;
                float checkDis = item.Pos.Distance(pos);
                // Strict less-than keeps the earliest actor on ties, and an empty or fully
                // filtered list returns null.
                if (checkDis < minDis)
                {
                    res = item;
                    minDis = checkDis;
                }
            }
            return res;
        }
    }
}
