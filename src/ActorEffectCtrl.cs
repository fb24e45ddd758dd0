/*
 * Spawns and tracks a group of pooled effect units, either for a buff or for a plain named effect,
 * and can follow a transform every frame. Each init method reads the effect csv row and derives a
 * unit count from rect area times extra_count_perunit. A zero count spawns one unit at once.
 * Otherwise count + 1 units are spawned at random points in the rect, each through a coroutine
 * with a random delay. Units report back through EffectUnitEnd, and when the list empties, End
 * returns the controller to its pool and notifies EventHub.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Swift;
using Random = UnityEngine.Random;

namespace Dradavio
{
    public class ActorEffectCtrl : MonoBehaviour, IPoolItem
    {
        /// <summary>
        /// Units spawned by this controller. Each unit removes itself through EffectUnitEnd when it
        /// is released to its pool, and emptying the list ends the controller.
        /// </summary>
        public List<ActorEffectUnit> ActorEffects = new List<ActorEffectUnit>();
        public ActorBuff ActorBuff;

        /// <summary>
        /// Area where extra units are scattered. It is copied from the actor's RectEffect or from
        /// the rect passed in, and buff units receive it so they can pick random positions.
        /// </summary>
        private Rect ActorEffectRect;

        /// <summary>
        /// Reset to 0 when the controller goes back to the pool.
        /// </summary>
        public int ActorBuffCount = 0;

        /// <summary>
        /// Transform whose position Update copies every frame; null leaves the controller where it
        /// was placed.
        /// </summary>
        Transform FllowActorObj;

        CsvActorEffect csv;
        /// <summary>
        /// True between OnGet and OnRelease. End checks it so that a controller already released is
        /// not released or announced a second time.
        /// </summary>
        public bool active;

        Vector3 delatV;

        /// <summary>
        /// In the single-unit case the unit sits at Pos facing dir, and Pos is a world position
        /// when useHitPos is true and a local one otherwise. In the multi-unit case Pos and dir are
        /// ignored: units get random local points and face Vector3.right.
        /// </summary>
        public void InitActorBuffSkill(ActorBuff buff, ActorObj actorObj, Vector3 Pos, Vector3 dir, bool useHitPos, string unitTid, Transform fllowTrans)
        {
            ActorBuff = buff;
            if (fllowTrans != null)
            {
                FllowActorObj = fllowTrans;
                transform.position = FllowActorObj.position;
            }


            // A missing csv row returns here with no units spawned.
            csv = CsvManager.Instance.GetActorEffect(buff.CsvActorBuff.buff_effect);
            if (csv == null) return;

            ActorEffectRect = actorObj.RectEffect;

            // Area times the per-unit rate, truncated. For example, a 2 by 1.5 rect with a rate of
            // 1 gives 3; a result of 0.4 truncates to 0 and takes the single-unit path. The value
            // then passes through MU.SetMax with 5.
            var count = (int)(actorObj.RectEffect.width * actorObj.RectEffect.height * csv.extra_count_perunit);
            count = MU.SetMax(count, 5);
            var fPos = actorObj.Actor.Csv;


            if (count == 0)
            {
                CreateEffectUnit(Pos, dir, !useHitPos, unitTid);
                return;
            }

            // Runs count + 1 times. Each unit gets a random local point in the rect and a start
            // delay in [0, 0.7) seconds, so the units appear staggered.
            for (var i = 0; i < count + 1; i++)
            {
                var randomX = 0f;
                var randomY = 0f;
                randomX = Random.Range(actorObj.RectEffect.xMin, actorObj.RectEffect.xMax);
                randomY = Random.Range(actorObj.RectEffect.yMin, actorObj.RectEffect.yMax);
                var bornDelay = Random.Range(0, 0.7f);

                StartCoroutine(CreateEffectUnit(new Vector3(randomX, randomY, 0), Vector3.right, bornDelay, true, unitTid));
            }
        }

        void Update()
        {
            if (FllowActorObj == null)
            {
                return;
            }

            transform.position = FllowActorObj.position;
        }

        /// <summary>
        /// With zero Pos and useHitPos false, a single unit lands at local zero, which is the
        /// controller's own position.
        /// </summary>
        public void InitActorbuffWithOutPostion(ActorBuff buff, ActorObj actorObj, string unitTid, Transform fllowTrans)
        {
            InitActorBuffSkill(buff, actorObj, Vector3.zero, Vector3.zero, false, unitTid, fllowTrans);
        }

        /// <summary>
        /// Moving onto the followed transform first means TransformPoint(Vector3.zero) yields that
        /// world position. useHitPos is true, so a single unit is placed there in world space and
        /// faces a random direction.
        /// </summary>
        public void InitActorBuffWithRandomPotion(ActorBuff buff, ActorObj actorObj, string unitTid, Transform fllowTrans)
        {
            if (fllowTrans != null)
            {
                transform.position = fllowTrans.position;
            }

            // Assigning to a Vector2 drops z, so Pos is passed on with z = 0.
            Vector2 pos = transform.TransformPoint(Vector3.zero);
            var vec = MapEx.GetRandomDir(Vector3.zero, SRandom.I);
            InitActorBuffSkill(buff, actorObj, pos, vec, true, unitTid, fllowTrans);
        }

        /// <summary>
        /// Set-up for effects without a buff. Units are started in Effect mode, where their
        /// lifetime runs from csv.idleLenth, and ignoreFreeze is passed to every unit. Unlike the
        /// buff path, csv is used here without a null check.
        /// </summary>
        public void InitActorEffectWithOutBuffSkill(string name, Rect RectEffect, Transform fllowTrans, bool ignoreFreeze = false)
        {
            if (fllowTrans != null)
            {
                FllowActorObj = fllowTrans;
                transform.position = FllowActorObj.position;
            }

            csv = CsvManager.Instance.GetActorEffect(name);
            ActorEffectRect = RectEffect;

            var count = (int)(ActorEffectRect.width * ActorEffectRect.height * csv.extra_count_perunit);
            count = MU.SetMax(count, 5);

            if (count == 0)
            {
                // Single unit placed at the controller's origin and renamed to the requested
                // effect name.
                var effect = GroupObjectPool<ActorEffectUnit>.I.Get(csv.name);
                effect.transform.parent = gameObject.transform;
                effect.transform.localPosition = Vector3.zero;
                ActorEffects.Add(effect);
                effect.name = name;
                effect.Init(csv, this, ignoreFreeze);
                return;
            }

            for (var i = 0; i < count + 1; i++)
            {
                var randomX = 0f;
                var randomY = 0f;
                randomX = Random.Range(ActorEffectRect.xMin, ActorEffectRect.xMax);
                randomY = Random.Range(ActorEffectRect.yMin, ActorEffectRect.yMax);
                var bornDelay = Random.Range(0, 0.7f);

                StartCoroutine(CreateEffectUnitNoLogic(name, new Vector3(randomX, randomY, 0), bornDelay, ignoreFreeze));
            }
        }

        /// <summary>
        /// Delayed Effect-mode spawn. If no map scene exists once the wait ends, nothing is
        /// created.
        /// </summary>
        IEnumerator CreateEffectUnitNoLogic(string name, Vector3 localPos, float delay, bool ignoreFreeze)
        {
            yield return new WaitForSecondsWithFreeze(delay);
            if (MapSceneManager.CurMapScene != null)
            {
                var effect = GroupObjectPool<ActorEffectUnit>.I.Get(csv.name);
                effect.gameObject.transform.parent = gameObject.transform;
                effect.gameObject.transform.localPosition = localPos;
                ActorEffects.Add(effect);
                effect.Init(csv, this, ignoreFreeze);
            }
        }

        /// <summary>
        /// Waits with WaitForSecondsWithFreeze, then runs the immediate overload, which checks the
        /// buff state again at spawn time.
        /// </summary>
        IEnumerator CreateEffectUnit(Vector3 pos, Vector3 dir, float delay, bool isLocalPos, string unitTid)
        {
            yield return new WaitForSecondsWithFreeze(delay);
            CreateEffectUnit(pos, dir, isLocalPos, unitTid);
        }

        /// <summary>
        /// With no buff, or when the buff row sets close_buff_ani, nothing is spawned. If the scene
        /// is gone or the buff has detached, the whole controller finishes at once. Otherwise a
        /// Normal-mode unit is parented here, positioned in local or world space, and given the
        /// rect and unitTid.
        /// </summary>
        void CreateEffectUnit(Vector3 pos, Vector3 dir, bool isLocalPos, string unitTid)
        {
            if (this.ActorBuff == null || this.ActorBuff.CsvActorBuff.close_buff_ani)
            {
                return;
            }

            if (MapSceneManager.CurMapScene == null || this.ActorBuff == null || !ActorBuff.Attach)
            {
                Finsh(true);
                return;
            }

            var effect = GroupObjectPool<ActorEffectUnit>.I.Get(csv.name);
            effect.gameObject.transform.parent = gameObject.transform;
            if (isLocalPos)
            {
                effect.gameObject.transform.localPosition = pos;
            }
            else
            {
                effect.gameObject.transform.position = pos;
            }

            // Pointing the unit's local x axis along dir turns the effect to face that direction.
            effect.gameObject.transform.right = dir;
            ActorEffects.Add(effect);
            effect.Init(ActorEffectRect, csv, unitTid, this);
        }

        /// <summary>
        /// The first unit whose tid matches plays its death sequence rather than vanishing at once;
        /// an unknown tid is ignored.
        /// </summary>
        public void RemoveUnit(string tid)
        {
            ActorEffectUnit unit = null;
            foreach (var item in ActorEffects)
            {
                if (item.tid == tid)
                {
                    unit = item;
                    break;
                }
            }

            if (unit == null)
            {
                return;
            }

            unit.EffectFinish(false);
        }

        public void Finsh(bool immediately)
        {
            // Stopping the coroutines cancels delayed spawns that have not fired yet, so no unit
            // appears after finishing.
            StopAllCoroutines();
            // With no units, no EffectUnitEnd callback will ever arrive, so the controller ends
            // directly.
            if (ActorEffects.Count == 0)
            {
                End();
                return;
            }

            // Works on a copy because an immediate finish releases each unit, and the unit's
            // OnRelease calls EffectUnitEnd, which removes it from ActorEffects during the loop.
            var units = ActorEffects.ToArray();

            foreach (var item in units)
            {
                item.EffectFinish(immediately);
            }
        }

        /// <summary>
        /// Called from a unit's OnRelease. Removing the last unit ends the controller.
        /// </summary>
        public void EffectUnitEnd(ActorEffectUnit unit)
        {
            ActorEffects.Remove(unit);
            if (ActorEffects.Count == 0)
            {
                End();
            }
        }

        public void End()
        {
            if (!active)
            {
                return;
            }

            // Releasing runs OnRelease, which clears ActorBuff and the followed transform before
            // EventHub is notified.
            ObjectPool<ActorEffectCtrl>.I.Release(this);
            SingletonObj<EventHub>.I.NotifyOnRemoveActorBuffObj(this);
        }

        /// <summary>
        /// Sets the release trigger on every current unit, iterating over a copy of the list.
        /// </summary>
        public void OutBurst()
        {
            var units = ActorEffects.ToArray();
            foreach (var item in units)
            {
                item.PlayerReleaseAni();
            }
        }

        public void OnGet()
        {
            gameObject.SetActive(true);
            // Each pooled controller gets a name built from its hash code.
            name = $"SkillEffectCtrl {this.GetHashCode()}";
            active = true;
        }

        public void OnRelease()
        {
            gameObject.SetActive(false);
            active = false;
            this.ActorBuff = null;
            FllowActorObj = null;
            ActorBuffCount = 0;
        }
    }
}
