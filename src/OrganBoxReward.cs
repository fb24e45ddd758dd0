/*
 * An organ drop that holds a skill node as its reward. SetReward stores the node, registers it
 * with the skill node manager and exposes its id and quality for display, and it must run before
 * the drop is touched. When a Player touches the drop, the node becomes cells if the player
 * recycles picked organs, or is otherwise looted as a new skill node. Then the drop is removed and
 * the loot animation event is raised.
 */
using UnityEngine;

namespace Dradavio
{
    public class OrganBoxReward : InteractSkill,IActorShowContent,IShowActorScreenEdgeTips, IMagnet
    {
        SkillNode rewardNode;

        public OrganBoxReward(Actor actor) : base(actor)
        {
        }
        
        public override void InteractEffect(Actor actor)
        {
            SoundManager.Instance.PlaySE("pickuporgan", false);
            // Disables further touches before the reward is granted.
            base.InteractEffect(actor);
            if (Player.GetPlayer().RecyclePickOrgan)
            {
                var cellGain = rewardNode.RecycleCellNum(Player.GetPlayer(),false);
                PlayerManager.I.AddCell(Player.GetPlayer(),cellGain);
            }
            else
            {
                SingletonObj<SkillNodeManager>.I.LootNewSkillNode(Player.GetPlayer(), rewardNode, true);
            }
            SingletonObj<ActorManager>.I.RemoveActor(Owner, "Die");
            SingletonObj<EventHub>.I.NotifyOnPlayerGainlootAni(Player.GetPlayer());
        }

        public int quality { get; set; }

        public EnumActorContent contentType {
            get
            {
                return EnumActorContent.Organ;
            }
        }

        public int contentID { get; set; }


        public void SetReward(SkillNode node)
        {
            rewardNode = node;
            SingletonObj<SkillNodeManager>.I.AddRemainedSkillNode(Player.GetPlayer(), node);
            contentID = node.CsvSkillNode.id;
            quality = (int)node.CsvSkillNode.quality;
        }

        public override bool CheckInteract(Actor actor)
        {
            return actor is Player;
        }
    }
}
