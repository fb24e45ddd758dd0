/*
 * Skill node holding only a parent link, a big-node type and a child index, all set in the
 * constructor.
 */
namespace Dradavio
{
    public class EmptyNode : SkillNode
    {
        public int ChildIndex;
        public EmptyNode(SkillNode skillNode, SkillBigNodeType type,int index)
        {
            ParentNode = skillNode;
            this.SkillBigNodeType = type;
            this.ChildIndex = index;
        }
    }
}
