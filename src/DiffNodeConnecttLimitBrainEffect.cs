/*
 * Re-checks every brain of the player when the skill attaches, when nodes or components enter or
 * leave the inventories, and on every connect or disconnect event. Each brain's child count is
 * compared with the number of unconnected nodes. If they differ by more than LimitValue, the
 * brain's link loses effect with this skill's reason; otherwise the link is restored with the same
 * reason. Because of this, every check also calls EffectBrainLink on every brain within the limit.
 */
using System;
using System.Linq;

namespace Dradavio
{
    public class DiffNodeConnecttLimitBrainEffect : ControlBrainEffect
    {
        /// <summary>
        /// Example: 10 unconnected nodes and a brain with 6 children differ by 4, which is more
        /// than 3, so the link is lost; with 7 children they differ by 3 and it stays on.
        /// </summary>
        public const int LimitValue = 3;

        public DiffNodeConnecttLimitBrainEffect(Actor actor) : base(actor)
        {
        }

        public override void OnAttach()
        {
            base.OnAttach();
            SingletonObj<EventHub>.I.OnGetSkillNodeInventory += OnGetSkillNodeInventory;
            SingletonObj<EventHub>.I.OnRemoveSkillNodeInventory += OnRemoveSkillNodeInventory;
            SingletonObj<EventHub>.I.OnGetSkillNodeComponentInventory += OnGetSkillNodeComponentInventory;
            SingletonObj<EventHub>.I.OnRemoveSkillNodeComponentInventory += OnRemoveSkillNodeComponentInventory;
            // Evaluated right away, so the limit applies without waiting for the first event.
            CheckBrain();
        }

        private void OnRemoveSkillNodeComponentInventory(SkillNode obj)
        {
            CheckBrain();
        }

        private void OnGetSkillNodeComponentInventory(SkillNode obj)
        {
            CheckBrain();
        }

        private void OnRemoveSkillNodeInventory(SkillNode obj)
        {
            CheckBrain();
        }

        private void OnGetSkillNodeInventory(SkillNode obj)
        {
            CheckBrain();
        }

        protected override void SkillNodeCanEffect(SkillNode node, ref bool canEffect)
        {
            base.SkillNodeCanEffect(node, ref canEffect);
            // Always true, whatever value came in.
            canEffect = true;
        }

        protected override void OnConnectToBrain(Actor actor, SkillNode node)
        {
            base.OnConnectToBrain(actor, node);
            CheckBrain();
        }

        protected override void OnDisconnectFromBrain(Actor p, SkillNode node, BrainNode brain)
        {
            base.OnDisconnectFromBrain(p, node, brain);
            CheckBrain();
        }


        public override void OnDetach()
        {
            base.OnDetach();
            SingletonObj<EventHub>.I.OnGetSkillNodeInventory -= OnGetSkillNodeInventory;
            SingletonObj<EventHub>.I.OnRemoveSkillNodeInventory -= OnRemoveSkillNodeInventory;
            SingletonObj<EventHub>.I.OnGetSkillNodeComponentInventory -= OnGetSkillNodeComponentInventory;
            SingletonObj<EventHub>.I.OnRemoveSkillNodeComponentInventory -= OnRemoveSkillNodeComponentInventory;
        }

        public void CheckBrain()
        {
            // Nothing is checked when there is no player.
            Player p = Player.GetPlayer();

            if (p == null) return;
            int DisConenctCount = GetSkillnodeCountDisConnect();
            {
                // Iterates a copy of Brains, so the loop is not disturbed if the list changes
                // during the link calls.
                foreach (var brain in p.Brains.ToArray())
                {
                    //脑下节点数量
                    var count = brain.ChildNodeCount(false);
                    // The absolute difference means having too few unconnected nodes breaks the
                    // link as well as having too many.
                    if (Math.Abs(DisConenctCount - count) > LimitValue)
                    {
                        brain.LoseEffectBrainLink(BrainUnEffectReason.DiffNodeConnecttLimitBrainEffect);
                    }
                    else
                    {
                        brain.EffectBrainLink(BrainUnEffectReason.DiffNodeConnecttLimitBrainEffect);
                    }
                }
            }
        }

        //所有为连接的节点数量
        int GetSkillnodeCountDisConnect()
        {
            Player p = Player.GetPlayer();
            if (p == null) return 0;
            int count = 0;
            // Each inventory node counts once and each component adds its ChildNodeCount(true).
            // For example, 3 nodes plus components with 2 and 4 give 9.
            count += p.SkillNodeInventory.Count;
            foreach (var item in p.SkillNodeComponentInventory)
            {
                count += item.ChildNodeCount(true);
            }

            return count;
        }
    }
}
