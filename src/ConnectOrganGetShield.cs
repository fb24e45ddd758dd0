/*
 * At the last battle-start hub event, counts the player's non-brain nodes that are currently
 * effecting and adds that many shells through PlayerManager.
 */
namespace Dradavio
{
    ///  <summary>
    ///战斗开始获得护盾，数量为生效的活体数量
    /// </summary>
    public class ConnectOrganGetShield : CharacterSkill
    {
        private int mixOrganNum = 2;
        public ConnectOrganGetShield(Actor actor) : base(actor)
        {

        }

        public override void OnAttach()
        {
            base.OnAttach();
            SingletonObj<EventHub>.I.OnBattleStart_Last += OnBattleStart;
        }

        void OnBattleStart(MapRoomData data)
        {
            // Does nothing when the owner is not a Player.
            if (Owner is Player player)
            {                
                int num = 0;
                foreach (var skill in player.AllSkillNodes)
                {
                    if (skill is BrainNode)
                        continue;
                    if (skill.Effecting)
                    {
                        num++;
                    }
                }              
                // Example: six nodes, one a brain and three effecting, add 3; with none effecting
                // it still calls AddShell(0).
                PlayerManager.I.AddShell(num);
            }
        }

        public override void OnDetach()
        {
            base.OnDetach();
            SingletonObj<EventHub>.I.OnBattleStart_Last -= OnBattleStart;
        }
    }
  
   
}
