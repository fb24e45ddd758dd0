/*
 * A pickup that only a Player can collect. When touched, it plays a sound and, unless the roll
 * against MissCellOnPickUp returns true, raises the pick-up-cell event and loots CellCount cells.
 * It then removes its own actor. SetCellCount must be called first, or the loot is zero.
 */
using UnityEngine;
using Swift;


namespace Dradavio
{
    public class CellRewward : InteractSkill, IMagnet
    {
        private int CellCount;

        public CellRewward(Actor actor) : base(actor)
        {
        }

        public void SetCellCount(int count)
        {
            CellCount = count;
        }

        public override void InteractEffect(Actor actor)
        {
            var player = actor as Player;
            // Non-players return before the base call, so the pickup stays usable for later
            // touches.
            if (player == null)
            {
                return;
            }

            base.InteractEffect(actor);
            SoundManager.Instance.PlaySE("pickupcell", true);
            if (!FC.GetRandomResult0_1(player.MissCellOnPickUp,player.SRandom))
            {
                SingletonObj<EventHub>.I.NotifyOnPickUpCell(player);
                PlayerManager.I.LootCell(player, CellCount);
            }
            // The actor is removed even when the roll skipped the cells.
            SingletonObj<ActorManager>.I.RemoveActor(Owner, "Die");
        }
    }
}
