/*
 * A fan-shaped melee swing effect with its own pool. Init loads weapon and trail sprites for the
 * node's mutation suffix, falling back to default sprites, and turns the object to one edge of the
 * arc. Each update then rotates it toward the other edge and requests the damage calculation once
 * at the halfway angle. At the full angle it ends and goes back to the pool. Battle-clear and
 * skill-node-lost events end it early.
 */
using System;using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Dradavio
{
    public class MeleeFanShapeHitPool : ObjectPool<MeleeFanShapeHit>
    {
        protected override MeleeFanShapeHit CreateNewOne()
        {
            // Every fan hit uses the same melee_fan_hit prefab, loaded under
            // MapScene.NotDestoryTran.
            var go = AssetManager.LoadMeleeEffect("melee_fan_hit", true, MapScene.NotDestoryTran).GetComponent<MeleeFanShapeHit>();
            return go;
        }
    }
    
    public class MeleeFanShapeHit : MeleeSkillEffectCtrlBase, IPoolItem
    {
        private CsvMeleeEffect csv;
        public SpriteRenderer weaponsr;
        public SpriteRenderer hittail;
        public GameObject ShowObj;
        int SkillID;

        float curRotateAngle;
        private float completeAngle;
        private float needRotateAngle;
        bool clockwise = true;
        bool hascalculatedDamage;
        /// <summary>
        /// Degrees per second, which grow with the arc. A 90° arc gives 90/3*4+320 = 440 °/s, a
        /// swing of about 0.2 s; a 180° arc gives 560 °/s, about 0.32 s.
        /// </summary>
        float rotateSpeed=>needRotateAngle/3*4+320;
        private bool startHit;

        protected override void Awake()
        {
            base.Awake();
             SingletonObj<EventHub>.I.OnSkillNodeLoseEffect+= OnSkillNodeLoseEffect;
            SingletonObj<EventHub>.I.OnClearBattleEffect+= OnClearBattleEffect;
            SingletonObj<EventHub>.I.OnEffectAlphaUpdated+=SetAlphaEffect;
        }


        protected override void IUpdate(float deltaTime)
        {
            if(!active) 
                return;
            base.IUpdate(deltaTime);
            
            // Stays still until Init arms the swing.
            if (!startHit)
            {
                return;
            }
            var deltaAngle=Time.deltaTime*rotateSpeed;
            completeAngle += deltaAngle;
            // A clockwise swing applies negative steps, moving from the +angle/2 edge set in Init
            // back through dir.
            transform.right=Utils.Rotate(transform.right, clockwise?-deltaAngle:deltaAngle);
            // Halfway through the swing the object points along dir, and the damage is requested
            // once at that point.
            if (completeAngle >= needRotateAngle/2&&!hascalculatedDamage)
            {
                NotifySkillCal();
                hascalculatedDamage = true;
            }

            // The last frame may pass the full angle; the swing just ends there.
            if (completeAngle >= needRotateAngle)
            {
                RotateEnd();
            }
        }

        void RotateEnd()
        {
            End();
        }

        public override void Init(MeleeEffectNode node, Actor atker, Vector3 dir)
        {
            base.Init(node, atker, dir);
            csv = CsvManager.Instance.GetMeleeEffect(node.CsvSkillNode.melee_effect_id);
            var angle = node.Angle;
            var mutationSuffix = SkillNodeEx.GetMutationSuffix(node);
            weaponsr.sprite = AssetManager.LoadMeleeWeapon(mutationSuffix,gameObject);
            // If there is no weapon sprite for the suffix, both sprites use default; otherwise the
            // trail uses the suffix as well.
            if (weaponsr.sprite == null)
            {
                weaponsr.sprite = AssetManager.LoadMeleeWeapon("default",gameObject);
                hittail.sprite = AssetManager.LoadMeleeFanHitRange("default",gameObject);    
            }
            else
            {
                hittail.sprite = AssetManager.LoadMeleeFanHitRange(mutationSuffix,gameObject);
            }
            completeAngle = 0;
            // For a 120° arc, the swing starts 60° off dir and must cover the full 120°.
            curRotateAngle= clockwise ? angle / 2 : -angle / 2;
            needRotateAngle = angle;
            transform.right = Utils.Rotate(dir, clockwise ? angle / 2 : -angle / 2);
            startHit = true;
            
            ShowObj.gameObject.SetActive(true);
            hascalculatedDamage = false;
        }

        public void OnGet()
        {
            active = true;
            gameObject.SetActive(true);
            SetAlphaEffect();
        }
        void OnClearBattleEffect()
        {
            if(!active)
                return;
            End();
        }
        
        void OnSkillNodeLoseEffect(SkillNode obj)
        {
            // Only the skill node that owns this effect ends it.
            if (obj != SkillNode||!active)
            {
                return;
            }
            End();
        }

        protected override void End()
        {
            if(!active)
                return;
            base.End();
            // Goes back to the shared fan-hit pool after the base end.
            ObjectPool<MeleeFanShapeHit>.I.Release(this);
        }

        void SetAlphaEffect()
        {
            if(!active)
                return;
            var effectColor = GameData.GetData().EffectColor;
            {
                weaponsr.color = effectColor;
                hittail.color = effectColor;
            }
        }
        

        public void OnRelease()
        {
            active = false;
            gameObject.SetActive(false);
        }
        
        protected override void OnDestroy()
        {
            base.OnDestroy();
            SingletonObj<EventHub>.I.OnSkillNodeLoseEffect-= OnSkillNodeLoseEffect;
            SingletonObj<EventHub>.I.OnClearBattleEffect-= OnClearBattleEffect;
            SingletonObj<EventHub>.I.OnEffectAlphaUpdated-=SetAlphaEffect;
        }
    }
}
