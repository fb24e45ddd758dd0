/*
 * Shares the event ids of the owner's ChargeTriggerNode skill nodes. Ids go into
 * Owner.ShareChargeConditions and into a private set as nodes take effect, and are dropped from
 * both when the EventHub reports that a node lost its effect. SetAttribute copies the set into
 * another target, and UnSetAttribute removes those ids again.
 */
using System.Collections.Generic;

namespace Dradavio
{
    public class ShareChargeCondition : CharacterSkill
    {
        /// <summary>
        /// A HashSet, so an id added by two nodes is held only once here.
        /// </summary>
        private HashSet<NodeEvent> ShareEvents = new HashSet<NodeEvent>();
        public ShareChargeCondition(Actor actor) : base(actor)
        {
            
        }

        public override void OnAttach()
        {
            base.OnAttach();

            SingletonObj<EventHub>.I.OnSkillNodeLoseEffect += OnSkillNodeLoseEffect;
        }

        protected override void AddSkillNodeEffect(SkillNode node)
        {
            base.AddSkillNodeEffect(node);

            // Only ChargeTriggerNode nodes contribute; every other node type passes through with
            // just the base behaviour.
            if (node is ChargeTriggerNode)
            {
                Owner.ShareChargeConditions.Add(node.CsvSkillNode.event_id);
                ShareEvents.Add(node.CsvSkillNode.event_id);
            }
        }

        void OnSkillNodeLoseEffect(SkillNode node)
        {
            if (node is ChargeTriggerNode)
            {
                Owner.ShareChargeConditions.Remove(node.CsvSkillNode.event_id);
                ShareEvents.Remove(node.CsvSkillNode.event_id);
            }
        }
        
        protected override void SetAttribute(Actor target)
        {
            base.SetAttribute(target);
            
            target.ShareChargeConditions.AddRange(ShareEvents);
        }

        protected override void UnSetAttribute(Actor target)
        {
            base.UnSetAttribute(target);

            foreach (var v in ShareEvents)
            {
                target.ShareChargeConditions.Remove(v);
            }
        }

        public override void OnDetach()
        {
            base.OnDetach();
            
            // Detach clears the owner's collection and the local set before unsubscribing, so no
            // id from this skill remains.
            Owner.ShareChargeConditions.Clear();
            ShareEvents.Clear();
            
            SingletonObj<EventHub>.I.OnSkillNodeLoseEffect -= OnSkillNodeLoseEffect;
        }
    }
}
