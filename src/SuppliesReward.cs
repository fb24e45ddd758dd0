/*
 * A supply drop a Player picks up by touch. SetSuppliesType chooses the effect and the skill node
 * passed on for Freeze. On pickup the drop disables itself and removes its actor. It then applies
 * the chosen type: one HP to the toucher, one shell through the player manager, a magnet-all
 * event, or a freeze-all-enemies event.
 */
using UnityEngine;

namespace Dradavio
{
    public class SuppliesReward : InteractSkill,IShowActorScreenEdgeTips, IMagnet
    {
        private EnumSuppliesType SuppliesType;

        private SkillNode ReleaseNode;
        public SuppliesReward(Actor actor) : base(actor)
        {
        }

        public override void InteractEffect(Actor actor)
        {
            SoundManager.Instance.PlaySE("pickuphp", false);
            base.InteractEffect(actor);
            
            SingletonObj<ActorManager>.I.RemoveActor(Owner,"skill");
            switch (SuppliesType)
            {
                // Types without a case give nothing, but the drop is still removed.
                default:
                    break;
                case EnumSuppliesType.HP:
                    SingletonObj<ActorManager>.I.ActorAddHP(actor, 1);
                    break;
                case EnumSuppliesType.SHD:
                    PlayerManager.I.AddShell(1);
                    break;
                case EnumSuppliesType.Magnet:
                    SingletonObj<EventHub>.I.NotifyOnMagnetAll();
                    break;
                case EnumSuppliesType.Freeze:
                    SingletonObj<EventHub>.I.NotifyOnFreezeAllEnemy(actor,ReleaseNode);
                    break;
            }
        }

        public override bool CheckInteract(Actor actor)
        {
            return actor is Player;
        }

        public void SetSuppliesType(EnumSuppliesType suppliesType, SkillNode node)
        {
            SuppliesType = suppliesType;
            ReleaseNode = node;
        }
        
    }
}
