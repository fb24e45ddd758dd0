/*
 * Keeps a brain's link effective only when the number of organ types linked to it is greater than
 * the number of brains the player has. At attach, on disconnect and when a brain connects, brains
 * that fail the check lose their link effect with this skill's reason. A new brain is handled as a
 * connection by the owner. Connecting a non-brain node is the only path here that turns a brain's
 * link back on.
 */
using System.Linq;

namespace Dradavio
{
    public class DiffOrganCountLimitBrainEffect : ControlBrainEffect
    {
        public DiffOrganCountLimitBrainEffect(Actor actor) : base(actor)
        {
        }

        public override void OnAttach()
        {
            base.OnAttach();
            SingletonObj<EventHub>.I.OnGetNewBrain += OnGetNewBrain;
            // Subscribes this class's own disconnect handler directly, alongside the base
            // subscriptions.
            SingletonObj<EventHub>.I.OnDisconnectFromBrain += OnDisconnectFromBrain;
            // Existing brains are checked at attach, so failing ones are switched off immediately.
            foreach (var item in Player.GetPlayer().Brains)
            {
                if (!CheckNodeCanEffect(item))
                {
                    item.LoseEffectBrainLink(BrainUnEffectReason.DiffOrganCountLimitBrainEffect);
                }
            }
        }

        private void OnDisconnectFromBrain(Actor actor, SkillNode node, BrainNode brain)
        {
            if (!CheckNodeCanEffect(brain))
            {
                brain.LoseEffectBrainLink(BrainUnEffectReason.DiffOrganCountLimitBrainEffect);
            }
        }

        public override void OnDetach()
        {
            base.OnDetach();
            SingletonObj<EventHub>.I.OnGetNewBrain -= OnGetNewBrain;
            SingletonObj<EventHub>.I.OnDisconnectFromBrain -= OnDisconnectFromBrain;
        }

        void OnGetNewBrain(BrainNode node)
        {
            // Passes Owner as the actor so the owner check in OnConnectToBrain succeeds.
            OnConnectToBrain(Owner, node);
        }

        bool CheckNodeCanEffect(SkillNode node)
        {
            Player p = Player.GetPlayer();
            if (p == null) return false;
            // Example: linked organ types 3 and 2 brains gives 3 > 2, so the link works; with 3
            // brains it does not. Without a player the check fails.
            return node.GetBrainInLinkOrganTypeCount() > p.Brains.Count();
        }

        protected override void SkillNodeCanEffect(SkillNode node, ref bool canEffect)
        {
            //和当前节点相连接的脑节点中的组织种类数比当前脑节点的数量多才有效果
            canEffect = CheckNodeCanEffect(node);
        }

        protected override void OnConnectToBrain(Actor actor, SkillNode node)
        {
            // Connections made by other actors are ignored.
            if (actor != Owner) return;
            if (node is BrainNode)
            {
                //如果连接脑子，判断当前所有脑子是否有效果,这个时候数量有可能：连接脑子的过度节点会改变脑子数量
                foreach (var item in Player.GetPlayer().Brains)
                {
                    // This loop only switches links off and never back on.
                    if (!CheckNodeCanEffect(item))
                    {
                        item.LoseEffectBrainLink(BrainUnEffectReason.DiffOrganCountLimitBrainEffect);
                    }
                }
            }
            else
            {
                if (CheckNodeCanEffect(node))
                {
                    //要求效果产生，产生了再启动就行
                    node.GetBrain().EffectBrainLink(BrainUnEffectReason.DiffOrganCountLimitBrainEffect);
                }
            }
        }
    }
}
