/*
 * Sets the CellErase flag on the owner and each summon and clears it on detach or summon removal;
 * the configured value is not used.
 */
using UnityEngine;

namespace Dradavio 
{
    ///  <summary>
    /// 免疫协议惩罚
    /// </summary>
    public class CellErase : CharacterSkill
    {
        public CellErase(Actor actor) : base(actor)
        {
           
        }

        protected override void SetAttribute(Actor target)
        {
            base.SetAttribute(target);
            target.CellErase = true;
        }

        protected override void UnSetAttribute(Actor target)
        {
            base.UnSetAttribute(target);
            // Clears to false rather than restoring any earlier value.
            target.CellErase = false;
        }  
    }
}
