/*
 * Sets the owner's CopySkillNode flag while attached and clears it on detach, independent of the
 * config row; summons are not affected.
 */
namespace Dradavio
{
    /// <summary>
    /// 复制移植大脑节点后面的特性
    /// </summary>
    public class CopySkillNode : CharacterSkill
    {

        public CopySkillNode(Actor actor):base(actor)
        {            
        }

        public override void OnAttach()
        {
            base.OnAttach();
            Owner.CopySkillNode = true;            
        }

        public override void OnDetach()
        {
            base.OnDetach();
            Owner.CopySkillNode = false;
        }
    }
}
