/*
 * A cooldown skill whose Func runs the base execute-then-cooldown cycle whenever it is ready.
 */
using UnityEngine;
using Swift;
using DG.Tweening;

namespace Dradavio
{
    public class GhostView : SimpleActorCoolDownSkill
    {
        public GhostView(Actor actor) : base(actor)
        {
        }

        protected override void Func()
        {
            base.Func();
        }
    }
}
