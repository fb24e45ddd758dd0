/*
 * Holds one skill node's selection and compatibility state in a pooled record that is separate
 * from any icon. Each setter stores the value and then reports it with the node through a
 * delegate, so an owner can pass it on to whichever icon shows that node at the moment.
 */
using System;

namespace Dradavio
{
    public class SkillNodeIconStateData : IPoolItem
    {
        public SkillNode SkillNode { get; private set; }
        public NodeSelState NodeSelState;
        public CompatibleState CompatibleState;

        public Action<SkillNode, NodeSelState> Action_OnSetNodeSelState;
        public Action<SkillNode, CompatibleState> Action_OnSetCompatibleState;

        /// <summary>
        /// Sets the node without firing any callback.
        /// </summary>
        public void SetSkillNode(SkillNode node) => SkillNode = node;
        public void SetNodeSelState(NodeSelState state)
        {
            NodeSelState = state;
            Action_OnSetNodeSelState?.Invoke(SkillNode, state);
        }
        public void SetCompatibleState(CompatibleState state)
        {
            CompatibleState = state;
            Action_OnSetCompatibleState?.Invoke(SkillNode, state);
        }

        public void OnGet()
        {
        }

        /// <summary>
        /// Only the two states are reset; the node and both delegates remain until an owner
        /// overwrites them when it takes the record again.
        /// </summary>
        public void OnRelease()
        {
            NodeSelState = NodeSelState.Default;
            CompatibleState = CompatibleState.Default;
        }

        public override string ToString()
        {
            // Prints "null" in place of a missing node.
            return $"{(SkillNode == null ? "null" : SkillNode.ToString())} {NodeSelState} {CompatibleState}";
        }

        public class Pool : ObjectPool<SkillNodeIconStateData>
        {
            protected override SkillNodeIconStateData CreateNewOne() => new SkillNodeIconStateData();
        }
    }
}
