/*
 * Adds the configured fraction to the owner's DamageAddScale for each projectile node connected to
 * a brain and removes it on disconnect, keeping the running total in addAttribute. Summons created
 * later receive that total through SetAttribute, and detaching subtracts it from the owner.
 */
namespace Dradavio
{
    /// <summary>
    /// 触手类型的直连节点 +伤害
    /// </summary>
    public class ConnectTentacleDamageAdd : CharacterSkill
    {
        /// <summary>
        /// Value 1000 with two connected projectile nodes gives 0.2.
        /// </summary>
        private float addAttribute = 0;
        public ConnectTentacleDamageAdd(Actor actor) : base(actor)
        {

        }

        public override void OnAttach()
        {
            base.OnAttach();
            SingletonObj<EventHub>.I.OnConnectToBrain += OnConnectToBrain;
            SingletonObj<EventHub>.I.OnDisconnectFromBrain += OnDisconnectFromBrain;
        }

        void OnConnectToBrain(Actor actor, SkillNode node)
        {
            // Every hub connect event is counted, whatever actor it names.
            if (node.NodeType != EnumNodeType.Projectile)
                return;
            Owner.DamageAddScale += Property_Value_Divide10000;
            addAttribute += Property_Value_Divide10000;
        }

        void OnDisconnectFromBrain(Actor actor,SkillNode node,BrainNode brain)
        {
            if (node.NodeType != EnumNodeType.Projectile)
                return;
            Owner.DamageAddScale -= Property_Value_Divide10000;
            addAttribute -= Property_Value_Divide10000;
        }

        /// <summary>
        /// On first attach this adds 0, since no connection has been counted yet.
        /// </summary>
        protected override void SetAttribute(Actor target)
        {            
            base.SetAttribute(target);
            target.DamageAddScale += addAttribute;
        }

        protected override void UnSetAttribute(Actor target)
        {
            base.UnSetAttribute(target);
            target.DamageAddScale -= addAttribute;
        }

        public override void OnDetach()
        {
            base.OnDetach();
            SingletonObj<EventHub>.I.OnConnectToBrain -= OnConnectToBrain;
            SingletonObj<EventHub>.I.OnDisconnectFromBrain -= OnDisconnectFromBrain;
        }
    }
  
}
