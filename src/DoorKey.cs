/*
 * A door-key pickup. When the current player touches it, the player manager gains one key, the key
 * actor is removed and the base call blocks further use.
 */
using UnityEngine;

namespace Dradavio
{
    public class DoorKey : InteractSkill
    {
        public DoorKey(Actor actor) : base(actor)
        {
        }

        public override bool CheckInteract(Actor actor1)
        {
            return actor1 == Player.GetPlayer();
        }

        public override void InteractEffect(Actor actor)
        {
            GameCore.I.Get<PlayerManager>().GetDoorKey(1);
            SingletonObj<ActorManager>.I.RemoveActor(Owner, "Die");
            base.InteractEffect(actor);
        }
    }
}
