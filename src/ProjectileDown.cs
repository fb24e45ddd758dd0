/*
 * Lowers a target's BulletSpeedAddScale by the scaled value on apply and adds it back on removal;
 * apply and removal must pair so that nothing is left over.
 */
using UnityEngine;

namespace Dradavio
{
    public class ProjectileDown : BattleEffect
    {
        public ProjectileDown(Actor actor) : base(actor)
        {
            
        }

        protected override void SetAttribute(Actor target)
        {
            base.SetAttribute(target);
            
            target.BulletSpeedAddScale -= Property_Value_Divide10000;
        }

        protected override void UnSetAttribute(Actor target)
        {
            base.UnSetAttribute(target);
            
            target.BulletSpeedAddScale += Property_Value_Divide10000;
        }
    }
}
