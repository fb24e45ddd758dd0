/*
 * Base for buffs that a skill node puts on an actor: it holds the CSV row, the releasing node and
 * a layer count, and turns layer changes into EventHub notifications. AddBuffLayer runs
 * BeforeAddBuffLayerAct, adds to BuffLayer, then runs AfterAddBuffLayerAct, which subclasses
 * extend. ReduceLayer removes the buff through BuffManager once layers reach zero. BuffName needs
 * InitCsv first. While attached, the buff also removes itself when its release node loses effect.
 */
using UnityEngine;
using Random = UnityEngine.Random;

namespace Dradavio
{
    public abstract class ActorBuff : MapActorSkill
    {
        public CsvActorBuff CsvActorBuff;
        public SkillNode ReleaseNode;

        public int MaxLayer;

        public float DurationTime;

        public float EffectValue;
        public int BuffLayer;

        /// <summary>
        /// 上一帧添加的层数，运行时数据，每帧在结束后需要重置
        /// </summary>
        public int PreAddBuffLayer;

        public ActorBuff(Actor actor) : base(actor)
        {

        }

        public string BuffName => CsvActorBuff.base_id;

        /// <summary>
        /// Returns 0 when there is no release node. Otherwise it returns the node value cast to
        /// int, and logs the key and node id when that value is int.MinValue; that value is still
        /// returned.
        /// </summary>
        public int GetValueFormNode(string key)
        {
            if(ReleaseNode == null)
                return 0;
            int v = (int) ReleaseNode.GetValueProperty(key);
            if(v == int.MinValue)
                Debug.Log($"miss key {key},skillnodeid = {ReleaseNode.CsvSkillNode.id}");
            return v;
        }
        public virtual void InitCsv(CsvActorBuff csv)
        {
            CsvActorBuff = csv;
        }

        public virtual void InitSkillNode(SkillNode releaseNode)
        {
            ReleaseNode = releaseNode;
        }

        protected virtual void BeforeAddBuffLayerAct()
        {
            
        }
        
        /// <summary>
        /// Abnormal buffs that are not attached take no layers. All others add to BuffLayer between
        /// the two hooks, so AfterAddBuffLayerAct already sees the new total.
        /// </summary>
        public void AddBuffLayer(int layer,float duration)
        {
            if (this is AbnormalBuff && !Attach)
            {
                return;
            }   
            BeforeAddBuffLayerAct();
            if (Owner.IsDead() && this == null)
            {
                return;
            }

            BuffLayer += layer;
            
            AfterAddBuffLayerAct(layer,duration);
        }

        /// <summary>
        /// With 3 layers, reducing by 1 leaves 2 and fires the remove-layer event. Reducing by 3
        /// leaves 0, so the buff is removed and no event fires.
        /// </summary>
        protected virtual void ReduceLayer(int layer, string _tid=null)
        {
            BuffLayer -= layer;
            if(BuffLayer<=0)
            {
                SingletonObj<BuffManager>.I.RemoveActorBuff(this);
                return;
            }
            SingletonObj<EventHub>.I.NotifyOnActorBuffRemoveLayerEffect(Owner, this, layer);
        }

        protected virtual void AfterAddBuffLayerAct(int layer, float duration)
        {
            // The effect event is credited to Releaser, while the add-layer event carries Owner.
            SingletonObj<EventHub>.I.NotifyOnActorBuffAddLayerEffect(Releaser, this, layer);
            SingletonObj<EventHub>.I.NotifyActorBuffAddLayer(Owner ,this);
       
        }

        public virtual void BuffLayerOverflow(int layer, float duration)
        {
            SingletonObj<EventHub>.I.NotifyActorBuffAddLayer(Owner ,this);
        }
       
        /// <summary>
        /// 获取Buff的叠加效果类型
        /// </summary>
        /// <returns></returns>
        public virtual ActorBuffOverlayEffectType GetBuffEffectOverlayType => ActorBuffOverlayEffectType.OnlyAddLayer;
        /// <summary>
        /// 获取Buff的最大叠加数
        /// </summary>
        /// <returns></returns>
        public virtual int GetMaxOverLay => MaxLayer;
        /// <summary>
        /// With a releaser set, targets are judged by the releaser's team instead of the base rule.
        /// </summary>
        public override bool CanDamageTarget(Actor target)
        {
            if (Releaser != null)
            {
                return Releaser.Team.IsEnemy(target);
            }
            return base.CanDamageTarget(target);
        }

        public override void OnAttach()
        {
            base.OnAttach();
            // Paired with the unsubscribe in OnDetach, so a detached buff no longer reacts to node
            // events.
            SingletonObj<EventHub>.I.OnSkillNodeLoseEffect += OnSkillNodeLoseEffect;
        }

        void OnSkillNodeLoseEffect(SkillNode node)
        {
            if(node != ReleaseNode)
                return;
            SingletonObj<BuffManager>.I.RemoveActorBuff(this);
        }
        public override void OnDetach()
        {
            base.OnDetach();
            SingletonObj<EventHub>.I.OnSkillNodeLoseEffect -= OnSkillNodeLoseEffect;
        }
    }
}
