/*
 * Launches projectiles for a skill node and reacts to what they hit. Settings read from the CSV
 * row are copied into a pooled ProjectileDataWrap for each shot, and EventHub is told to shoot it.
 * Between StartEffect and EndEffect the node listens for bullet-hit and bullet-report events and
 * drops any that name another node. Hits become hit notifications, child Hit triggers, damage and
 * a hit sound. Reports become position or transform triggers on the matching interval child.
 */
using System.Linq;

namespace Dradavio
{
    public class ProjectileNode : SkillEffectNode,  IActorEffect, INoActorEffect, IEffectWithPos
    {
        public int EmitterID; //发射器ID.

        protected override void SetCsvData_Internal(CsvSkillNode csv, Swift.SRandom srand)
        {
            base.SetCsvData_Internal(csv, srand);

            EmitterID = csv.emitter_id;
            bulletSpeed = csv.GetBulletSpeed(this, srand);
            PenetrateCount = csv.GetBulletPenetrateCount(this, srand);
            ChainCount = csv.GetBulletChainCount(this, srand);
            BulletCount = csv.GetBulletCount(this, srand);
            MaxBulletCount = csv.GetMaxBulletCount(this, srand);

            // A zero maximum is only logged with the row id, and loading carries on.
            if (MaxBulletCount == 0)
            {
                UnityEngine.Debug.Log($"-------- MaxBulletCount == 0,id = {csv.id} --------------");
            }
        }

        private int bulletSpeed;

        /// <summary>
        /// The stored base speed is rescaled for the given attacker on every call and truncated
        /// toward zero, so the value is worked out per attacker rather than cached.
        /// </summary>
        public int BulletSpeed(Actor attack)
        {
            return (int)bulletSpeed.GetBulletSpeedWithAddScale(attack, this);
        }

        public int PenetrateCount;
        public int ChainCount;
        public int BulletCount;
        public int MaxBulletCount;

        public void Effect(Actor sender, System.Collections.Generic.IList<Actor> targtes)
        {
            // A null list means a single shot aimed at the sender itself. It starts at the
            // sender's position, and the sender is the actor put into IgnoreTargets.
            if (targtes == null)
                targtes = new System.Collections.Generic.List<Actor>() {sender};

            // The fire event is raised once for the whole call, however many targets follow.
            ReleaseSkill(sender);
            foreach (var target in targtes)
            {
                Effect(sender,target,target.Pos.ToV3());
            }
        }
        
        public void Effect(Actor sender)
        {
            Effect(sender,(System.Collections.Generic.IList<Actor>)null);
        }

        public void Effect(Actor sender, UnityEngine.Vector3 pos)
        {
            ReleaseSkill(sender);
            // The sender is passed as the follower, so it is the actor added to IgnoreTargets for
            // a shot that starts at pos.
            Effect(sender, sender, pos);
        }

        private void Effect(Actor sender, Actor follower,UnityEngine.Vector3 pos)
        {
            if (this.BattleEnd)
                return;

            // A node without a UID logs the problem and sends no shot.
            if (string.IsNullOrEmpty(this.UID))
            {
                UnityEngine.Debug.Log($"skillnode {this.ToString()} null uid ,isEffect {this.Effecting}");
                return;
            }

            // Each shot takes a wrapper from the pool, and the follower passed in is the actor
            // added to its IgnoreTargets list.
            ProjectileDataWrap data = ObjectPool<ProjectileDataWrap>.I.Get();
            data.SkillNode = this;
            data.BulletSpeed = BulletSpeed(sender);
            data.Atker = sender;
            data.IgnoreTargets.Add(follower);
            data.startPos = pos;
            data.PenetrateCount = PenetrateCount;
            data.ChainCount = ChainCount;
            data.BulletCount = BulletCount;
            data.BulletDuration = Duration;

            EventHub.I.NotifyProjectileNodeShoot(this, data);
        }
        
        public override void StartEffect()
        {
            base.StartEffect();
            
            // These handlers are attached here and removed in EndEffect. Every subscribed node
            // receives every event, so both handlers check BattleEnd and that the event names this
            // node.
            EventHub.I.OnBulletHitActor += OnNotifyBulletHitActor;
            EventHub.I.OnGameobjectReportBullet += this.OnGameobjectReportBullet;
        }
        
        private void OnGameobjectReportBullet(SkillNode reportNode, SkillNode intervalNode, Actor sender, BulletObj bullet)
        {
            if (this.BattleEnd)
                return;

            if (reportNode != this)
                return;

            // Only the child that is the reported interval node fires, using the bullet's current
            // world position. The second loop gives transform-based triggers the bullet's
            // transform itself.
            foreach (var child in this.GetTrigggerChildNodes<IIntervalPosTrigger>())
            {
                if (child == intervalNode)
                {
                    child.TriggerWithPos(sender, bullet.transform.position);
                }
            }

            foreach (var child in this.GetTrigggerChildNodes<IIntervalTransTrigger>())
            {
                if (child == intervalNode)
                {
                    child.TriggerWithTrans(sender, bullet.transform);
                }
            }
        }

        private void OnNotifyBulletHitActor(ProjectileHitActorDataWrap obj)
        {
            if (this.BattleEnd)
                return;

            if (obj.SkillNode != this)
                return;

            // A hit carries a single target, so it is wrapped in a one-element list for the shared
            // hit path.
            var atker = obj.owner;
            var targets = new System.Collections.Generic.List<Actor>();
            targets.Add(obj.target);

            ProjectileHitActors(atker, targets);

        }

        public override void EndEffect()
        {
            base.EndEffect();

            // The lose-effect notice goes out before the handlers are removed.
            EventHub.I.NotifyOnProjectileNodeLoseEffect(this);
            EventHub.I.OnBulletHitActor -= OnNotifyBulletHitActor;
            EventHub.I.OnGameobjectReportBullet -= this.OnGameobjectReportBullet;
        }

        protected void ProjectileHitActors(Actor atker, System.Collections.Generic.List<Actor> targets)
        {
            // Listeners hear about all targets before any filtering. Only the targets CanHitActor
            // accepts reach child triggers, damage and the hit sound.
            EventHub.I.NotifyOnSkillNodeHitActors(this, atker, targets);

            System.Collections.Generic.List<Actor> tmp = new System.Collections.Generic.List<Actor>(targets.Where(a => this.CanHitActor(atker, a)));

            // Child Hit triggers run before any damage is applied to the filtered targets.
            foreach (var child in this.GetTrigggerChildNodes<IActorEventTrigger>())
            {
                child.TriggerEvent(atker, NodeEvent.Hit, tmp);
            }

            foreach (var target in tmp)
            {
                //处理伤害
                this.ResolvesDamage(atker, target);

                SoundManager.Instance.PlayHitSE(this, target);
            }
        }
    }
}
