/*
 * A map actor skill that only inherits MapActorSkill's collision hook.
 */
using UnityEngine;

namespace Dradavio
{
    public class ExplosiveBotDeathBuff : MapActorSkill
    {
        public ExplosiveBotDeathBuff(Actor actor) : base(actor)
        {
        }

    }
}
