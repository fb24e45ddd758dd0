/*
 * A pooled particle melee effect whose shape, size and lifetime scale with skill range, using
 * settings from a per-effect CSV row. Init reads the row and picks a duration: the node's, or the
 * particle system's own when the node gives zero or less. It places the damage moment as a
 * percentage of that duration and centres the emission arc on the forward axis. Updates count
 * time, request the damage once and end at the duration, which releases the effect to its group
 * pool. Freeze events pause and resume the particles, and clear or skill-lost events end the
 * effect early.
 */
using System;
using UnityEngine;

namespace Dradavio
{
    /// <summary>
    /// Ensures that the GetComponent call in Awake finds a ParticleSystem.
    /// </summary>
    [RequireComponent(typeof(ParticleSystem))]
    public class MeleeParticleCtrl : MeleeSkillEffectCtrlBase, IPoolItem
    {
        private ParticleSystem RangeEffectParticle;
        private CsvMeleeEffect csv;
        /// <summary>
        /// These fields hold base values for range 1 plus the amount added per unit of range,
        /// combined in AdJustParticleShapeWithRadius.
        /// </summary>
        float particle_start_radius;
        float particle_radius_addspeed;
        float startsize_max;
        float startsize_min;
        float startsize_max_addspeed;
        float startsize_min_addspeed;
        float particle_emission_start_count;
        float particle_count_addspeed;
        float startlifetime_min;
        float startlifetime_max;
        float startlifetime_min_addspeed;
        float startlifetime_max_addspeed;

        /// <summary>
        /// Seconds until the effect ends; count is the time elapsed since OnGet.
        /// </summary>
        float duration;
        float count;
        /// <summary>
        /// Elapsed time at which the damage is requested once.
        /// </summary>
        float caldamage_interval;
        bool hasNotifyCalDamage;

        protected override void Awake()
        {
            base.Awake();
            RangeEffectParticle = GetComponent<ParticleSystem>();
            SingletonObj<EventHub>.I.OnGameFreeze += OnGameFreeze;
            SingletonObj<EventHub>.I.OnSkillNodeLoseEffect+= OnSkillNodeLoseEffect;
            SingletonObj<EventHub>.I.OnClearBattleEffect+= OnClearBattleEffect;
        }

        void OnGameFreeze(bool obj)
        {
            if(!active)
                return;
            if (obj)
            {
                RangeEffectParticle.Pause();
            }
            else
            {
                RangeEffectParticle.Play();
            }
        }

        protected override void IUpdate(float deltaTime)
        {
            base.IUpdate(deltaTime);

            // Advances by the deltaTime passed to the update, not by Time.deltaTime.
            count += deltaTime;
            if (count >= duration)
            {
                End();
            }

            if (!hasNotifyCalDamage && count >= caldamage_interval)
            {
                NotifySkillCal();
                hasNotifyCalDamage = true;
            }
        }

        public override void Init(MeleeEffectNode node, Actor atker, Vector3 dir)
        {
            base.Init(node, atker, dir);
            CsvMeleeEffect csv = CsvManager.Instance.GetMeleeEffect(node.CsvSkillNode.melee_effect_id);
            this.csv = csv;
            // The CSV stores radii scaled by 100, so 150 becomes 1.5.
            this.particle_start_radius = csv.particle_start_radius / 100;
            this.particle_radius_addspeed = csv.particle_radius_addspeed / 100;
            this.startsize_min = csv.GetParticle_startsize.Key;
            this.startsize_max = csv.GetParticle_startsize.Value;
            this.startsize_min_addspeed = csv.GetStartPartsize_addspeed.Key;
            this.startsize_max_addspeed = csv.GetStartPartsize_addspeed.Value;
            this.particle_emission_start_count = csv.particle_emission_start_count;
            this.particle_count_addspeed = csv.particle_count_addspeed;
            this.startlifetime_min = csv.Getstartlifetime.Key;
            this.startlifetime_max = csv.Getstartlifetime.Value;
            this.startlifetime_min_addspeed = csv.Getstartlifetime_addspeed.Key;
            this.startlifetime_max_addspeed = csv.Getstartlifetime_addspeed.Value;
            float duration = node.Duration;
            float angle = node.Angle;
            // A node duration of zero or less falls back to the particle system's own duration.
            if (duration <= 0)
            {
                duration = this.RangeEffectParticle.main.duration;
            }

            this.duration = duration;
            // A percentage of the duration: a 2 s duration with particle_calDamage_time 25
            // requests damage at 0.5 s.
            caldamage_interval = this.duration * csv.particle_calDamage_time / 100;

            var shape = RangeEffectParticle.shape;
            // The arc is rotated back by half its angle so it is centred; a 90° arc spans -45° to
            // +45°.
            shape.arc = angle;
            shape.rotation = new Vector3(0, 0, -angle / 2);
            
            AdJustParticleShapeWithRadius(node.Range(atker));
        }

        protected override void End()
        {
            if(!active)
                return;
            base.End();
            GroupObjectPool<MeleeParticleCtrl>.I.Release(this);
        }

        /// <summary>
        /// Each value is base + (radius - 1) * step. For example, start radius 1.5, step 0.5 and
        /// range 3 give 1.5 + 2 * 0.5 = 2.5.
        /// </summary>
        void AdJustParticleShapeWithRadius(float radius)
        {
            var shape = RangeEffectParticle.shape;
            shape.radius = particle_start_radius + (radius - 1) * particle_radius_addspeed;
            // ParticleSystem module structs write through to the system, so assigning through
            // these copies takes effect.
            var main = RangeEffectParticle.main;
            var minmaxcurve = RangeEffectParticle.main.startSize;
            minmaxcurve.constantMin = startsize_min + (radius - 1) * startsize_min_addspeed;
            minmaxcurve.constantMax = startsize_max + (radius - 1) * startsize_max_addspeed;
            main.startSize = minmaxcurve;
            
            var lifemixmaxcurve = RangeEffectParticle.main.startLifetime;
            lifemixmaxcurve.constantMin = startlifetime_min + (radius - 1) * startlifetime_min_addspeed;
            lifemixmaxcurve.constantMax = startlifetime_max + (radius - 1) * startlifetime_max_addspeed;
            main.startLifetime = lifemixmaxcurve;
        }

        public void OnGet()
        {
            gameObject.SetActive(true);
            active = true;
            // Timing is reset on every reuse, so a pooled instance starts its duration and damage
            // moment fresh.
            count = 0;
            hasNotifyCalDamage = false;
            RangeEffectParticle.Play();
        }
        
        void OnClearBattleEffect()
        {
            if(!active)
                return;
            End();
        }
        
        void OnSkillNodeLoseEffect(SkillNode obj)
        {
            if(!active)
                return;
            if (obj != SkillNode)
            {
                return;
            }
            End();
        }
        public void OnRelease()
        {
            gameObject.SetActive(false);
            active = false;
        }


        public class Pool : GroupObjectPool<MeleeParticleCtrl>
        {
            protected override MeleeParticleCtrl CreateNewOne(string groupName)
            {
                var go = AssetManager.LoadMeleeEffect(groupName, true, MapScene.NotDestoryTran);
                if (go == null)
                {
                    Debug.LogError("can not find skill partical part " + groupName);
                }
                // The controller is added to the loaded object here rather than read from it.
                return go.AddComponent<MeleeParticleCtrl>();
            }
        }
        
        protected override void OnDestroy()
        {
            base.OnDestroy();
            SingletonObj<EventHub>.I.OnGameFreeze -= OnGameFreeze;
            SingletonObj<EventHub>.I.OnSkillNodeLoseEffect-= OnSkillNodeLoseEffect;
            SingletonObj<EventHub>.I.OnClearBattleEffect-= OnClearBattleEffect;
        }
    }
}
