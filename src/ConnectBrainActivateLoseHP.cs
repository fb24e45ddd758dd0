/*
 * Whenever the hub reports an activated node whose parent is a brain, runs the owner's
 * collision-damage routine on the owner itself, unless the battle has ended.
 */
using System.Linq;


namespace Dradavio
{
    ///<summary>
    ///直连活体激活扣自己血量
    /// </summary>
    public class ConnectBrainActivateLoseHP : CharacterSkill
    {
        public ConnectBrainActivateLoseHP(Actor actor) : base(actor)
        {

        }

        public override void OnAttach()
        {
            base.OnAttach();
            SingletonObj<EventHub>.I.OnSkillNodeActivate += OnSkillNodeActivate;
        }

        void OnSkillNodeActivate(SkillNode node)
        {
            if (BattleEnd)
                return;
            // Only nodes linked directly under a brain count; deeper nodes are ignored.
            if (node.ParentNode is BrainNode)
            {
                // Uses the first CollisionDamageFuncs in MapFuncs; if there is none, the
                // activation does nothing.
                var collisionFuncs = Owner.MapFuncs.FirstOrDefault(s => s is CollisionDamageFuncs) as CollisionDamageFuncs;
                if (collisionFuncs != null)
                {
                    collisionFuncs.EnterPhase(Owner, null);
                }
            }
        }

        public override void OnDetach()
        {
            base.OnDetach();
            SingletonObj<EventHub>.I.OnSkillNodeActivate -= OnSkillNodeActivate;
        }
    }

  
}
