/*
 * Keeps only the brains with the highest child node count linked and unlinks the rest, rechecking
 * on attach and on each brain connect or disconnect. SkillNodeCanEffect lets brains, and nodes
 * under an effecting brain, take effect. The connect and disconnect overrides do not call the base
 * handlers.
 */
using System.Collections.Generic;
using System.Linq;


namespace Dradavio
{
    ///  <summary>
    /// 所有大脑节点中，子节点数量最多的那个才能生效,重论最大节点个数时，小的不生效
    /// </summary>
    public class OnlyMaxNodeBrainCanEffect : ControlBrainEffect
    {
        public OnlyMaxNodeBrainCanEffect(Actor actor) : base(actor)
        {

        }

        public override void OnAttach()
        {
            base.OnAttach();
            CheckBrain();
        }

        public override void OnDetach()
        {
            base.OnDetach();
        }

        protected override void OnDisconnectFromBrain(Actor p, SkillNode node, BrainNode brain)
        {
            CheckBrain();
        }

        protected override void OnConnectToBrain(Actor actor, SkillNode node)
        {
            CheckBrain();
        }

        protected override void SkillNodeCanEffect(SkillNode node, ref bool canEffect)
        {
            var brain = node.GetBrain();
            if (node is BrainNode)
            {              
                canEffect = true;
                return;
            }  
            // Nodes under a brain that is not effecting leave canEffect as it came in rather than
            // setting false.
            if (brain.Effecting)
            {
                canEffect = true;
            }
        }

        private void CheckBrain()
        {          
            var player = Player.GetPlayer();
            if (player == null)
                return;
            Dictionary<BrainNode, int> counts = new Dictionary<BrainNode, int>();
            // Starts at int.MinValue so any non-negative count replaces it; with no brains both
            // loops do nothing.
            int maxCount = int.MinValue;
            foreach (var brain in player.Brains)
            {             
                var count = brain.ChildNodeCount();             
                if (count > maxCount)
                    maxCount = count;
                // Dictionary.Add throws if the same brain appears twice in Brains.
                counts.Add(brain, count);
            }
            foreach (var brain in counts.Keys.ToArray())
            {
                // Ties all stay linked: counts 4, 4 and 2 keep the first two and unlink the third.
                if (counts[brain] >= maxCount)
                {
                    brain.EffectBrainLink(BrainUnEffectReason.OnlyMaxNodeBrainCanEffect);
                }
                else
                {
                    brain.LoseEffectBrainLink(BrainUnEffectReason.OnlyMaxNodeBrainCanEffect);
                }
            }
        }
    }
}
