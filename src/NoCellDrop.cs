/*
 * Sets the owner's NoCellDrop flag while attached and clears it on detach; summons and the
 * configured value play no part.
 */
namespace Dradavio
{
    /// <summary>
    /// 不掉落协议
    /// </summary>
    public class NoCellDrop : CharacterSkill
    {
        public NoCellDrop(Actor actor):base(actor)
        {            
        }

        public override void OnAttach()
        {
            base.OnAttach();
            Owner.NoCellDrop = true;            
        }

        public override void OnDetach()
        {
            base.OnDetach();
            Owner.NoCellDrop = false;
        }
    }
}
