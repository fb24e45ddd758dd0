/*
 * At each battle start, the owner loses HP equal to a quarter of its brain nodes that allow
 * children, through the same ActorManager call that LoseHP uses. Subscription follows attach and
 * detach.
 */
namespace Dradavio
{
    public class VesselHP : CharacterSkill, IBattleStartLoseHP
    {
        public VesselHP(Actor actor) : base(actor)
        {
           
        }

        public override void OnAttach()
        {
            base.OnAttach();
            
            SingletonObj<EventHub>.I.OnBattleStart += OnBattleStart;
        }

        public int LoseValue
        {
            get
            {
                // Counts every node, across all of the player's brains, whose MaxChildNodeCount is
                // above 0.
                var player = Owner as Player;

                int count = 0;
                
                foreach (var v in player.Brains)
                {
                    v.ForeachNodeFromParent((s) =>
                    {
                        if (s.MaxChildNodeCount > 0)
                        {
                            count++;
                        }
                    });
                }

                // Integer division rounds down: 7 such nodes cost 1 HP, and 3 cost nothing.
                return count / 4;
            }
        }

        void OnBattleStart(MapRoomData data)
        {
            // A result of 0 skips the call; otherwise the nodes are walked a second time to
            // compute the loss.
            if(LoseValue == 0)
                return;
            
            SingletonObj<ActorManager>.I.ActorLoseHP(Owner, LoseValue);
        }

        public override void OnDetach()
        {
            base.OnDetach();
            
            SingletonObj<EventHub>.I.OnBattleStart -= OnBattleStart;
        }
        
    }
}
