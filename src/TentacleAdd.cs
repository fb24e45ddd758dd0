/*
 * Gives a target extra projectiles by adding the scaled value, truncated to int, to
 * ExProjectileCount on apply and subtracting the same on removal; 1.9 adds 1.
 */
using UnityEngine;

namespace Dradavio
{
    public class TentacleAdd : CharacterSkill
    {
        public TentacleAdd(Actor actor) : base(actor)
        {
            
        }

        protected override void SetAttribute(Actor target)
        {
            base.SetAttribute(target);
            
            target.ExProjectileCount += (int)Property_Value_Divide10000;
        }

        protected override void UnSetAttribute(Actor target)
        {
            base.UnSetAttribute(target);
            target.ExProjectileCount -= (int)Property_Value_Divide10000;
        }
        
    }
}
