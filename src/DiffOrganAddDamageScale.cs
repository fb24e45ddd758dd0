/*
 * Keeps the owner's OrganEfficiencyAddScale raised by the configured fraction times the number of
 * distinct node types across all of the player's brains. It recomputes on attach and on every hub
 * connect or disconnect, applying only the change since the last computation. Summons get the
 * current addValue when created, and detaching removes it from the owner.
 */
using System.Collections.Generic;

namespace Dradavio
{
    /// <summary>
    /// 天赋：不同活体类型增加活体效率
    /// </summary>
    public class DiffOrganAddDamageScale : CharacterSkill
    {
        /// <summary>
        /// Amount currently added to the owner, so each update applies only the difference.
        /// </summary>
        private float addValue = 0;
        public DiffOrganAddDamageScale(Actor actor) : base(actor)
        {
            
        }

        public override void OnAttach()
        {
            base.OnAttach();
            SingletonObj<EventHub>.I.OnConnectToBrain += OnConnectToBrain;
            SingletonObj<EventHub>.I.OnDisconnectFromBrain += OnDisconnectFromBrain;
            UpDateValue();
        }

        private void OnDisconnectFromBrain(Actor actor, SkillNode node, BrainNode brain)
        {
            UpDateValue();
        }

        private void OnConnectToBrain(Actor actor, SkillNode node)
        {           
            UpDateValue();
        }

        void UpDateValue()
        {
            // A set, so repeated node types count once.
            HashSet<int> TypeNodes = new HashSet<int>();
            foreach (var b in (Owner as Player).Brains)
            {
                b.ForeachNodeFromParent((n) => 
                {
                    TypeNodes.Add(n.CsvSkillNode.NodeType);                   
                });               
            }         
            // Example: factor 0.05 and types {1, 3, 7} give 0.15; if addValue was 0.1, the owner
            // gains 0.05.
            var value = TypeNodes.Count * Property_Value_Divide10000;
            Owner.OrganEfficiencyAddScale += (value - addValue);
            addValue = value;
        }

        protected override void SetAttribute(Actor target)
        {                     
            base.SetAttribute(target);
            target.OrganEfficiencyAddScale += addValue;
        }

        protected override void UnSetAttribute(Actor target)
        {
            base.UnSetAttribute(target);
            target.OrganEfficiencyAddScale -= addValue;
        }

        public override void OnDetach()
        {
            base.OnDetach();
            SingletonObj<EventHub>.I.OnConnectToBrain -= OnConnectToBrain;
            SingletonObj<EventHub>.I.OnDisconnectFromBrain -= OnDisconnectFromBrain;
        }
    }
}
