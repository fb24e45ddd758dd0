/*
 * Disables a brain's link while the capacity its child nodes take exceeds the player's node limit
 * for that brain, and re-enables it otherwise. Brains are checked on attach and again on brain
 * connect and disconnect, on adding or removing a Player-owned debuff, on brain capacity gains,
 * and on OnCheckBrainCapacity, which BellyDown raises after changing capacity.
 */
namespace Dradavio
{  
    ///  <summary>
    /// 连接大脑不能超过链路能力，不能连接
    /// </summary>
    public class NodeCapacityLimit : ControlBrainEffect
    {      
        public NodeCapacityLimit(Actor actor) : base(actor)
        {          
          
        }

        public override void OnAttach()
        {
            base.OnAttach();       
            SingletonObj<EventHub>.I.OnAddBattleDebuff += OnAddBattleDebuff;
            SingletonObj<EventHub>.I.OnRemoveBattleDebbuff += OnRemoveBattleDebbuff;
            SingletonObj<EventHub>.I.OnBrainCapacityAdd += OnBrainCapacityAdd;
            SingletonObj<EventHub>.I.OnCheckBrainCapacity += CheckBrain;
            // Owner is cast to Player, so this effect expects a player owner.
            foreach (var brain in (Owner as Player).Brains)
            {
                CheckBrain(brain);
            } 
        }

        /// <summary>
        /// Parameterless overload for OnCheckBrainCapacity, which passes no brain.
        /// </summary>
        private void CheckBrain()
        {            
            foreach (var brain in (Owner as Player).Brains)
            {
                CheckBrain(brain);
            }
        }

        void OnRemoveBattleDebbuff(BattleEffect buff)
        {
            if(buff.Owner is Player target)
            {
                foreach (var brain in target.Brains)
                {
                    CheckBrain(brain);
                }
            }
        }

        protected override void SkillNodeCanEffect(SkillNode node, ref bool canEffect)
        {
            base.SkillNodeCanEffect(node, ref canEffect);
            // Forces every node to count as able to take effect, overriding whatever the base
            // decided.
            canEffect = true;
        }

        protected override void OnConnectToBrain(Actor actor, SkillNode node)
        {
            base.OnConnectToBrain(actor, node);
            // Only the affected brain is rechecked; a node with no brain changes nothing.
            var brain = node.GetBrain();
            if(brain != null)
            {
                CheckBrain(brain);
            }
        }

        protected override void OnDisconnectFromBrain(Actor p, SkillNode node, BrainNode brain)
        {
            base.OnDisconnectFromBrain(p, node, brain);
            if(brain != null)
            {
                CheckBrain(brain);
            }
        }

        void OnAddBattleDebuff(BattleEffect punish)
        {           
            // Like the remove handler, only debuffs whose owner is a Player are considered.
            if(punish.Owner is Player target)
            {
                foreach (var brain in target.Brains)
                {
                    CheckBrain(brain);
                }
            }
        }

        void OnBrainCapacityAdd()
        {
            foreach (var brain in (Owner as Player).Brains)
            {
                CheckBrain(brain);
            }
        }

        public override void OnDetach()
        {
            base.OnDetach();
            SingletonObj<EventHub>.I.OnAddBattleDebuff -= OnAddBattleDebuff;
            SingletonObj<EventHub>.I.OnBrainCapacityAdd -= OnBrainCapacityAdd;
            SingletonObj<EventHub>.I.OnRemoveBattleDebbuff -= OnRemoveBattleDebbuff;
            SingletonObj<EventHub>.I.OnCheckBrainCapacity -= CheckBrain;
        }

        private void CheckBrain(BrainNode brain)
        {
            // Brains not bound to a player are left as they are.
            if (brain.Player == null)
                return;
            // Example: capacity 7 against a limit of 6 disables the link; 6 against 6 keeps it
            // active. The limit comes from Player.GetPlayer(), not from brain.Player.
            if (brain.ChildNodeCapacity() > Player.GetPlayer().GetBrainNodeLimit(brain))
            {                
                brain.LoseEffectBrainLink(BrainUnEffectReason.BrainNodeCapacityLimit);
            }
            else
            {              
                brain.EffectBrainLink(BrainUnEffectReason.BrainNodeCapacityLimit);
            }
        }
    }
}
