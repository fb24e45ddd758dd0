/*
 * Speeds a monster up in steps. On attach it starts an effectively endless repeating timer at
 * MonsterSpeedUpInterval. Each tick raises the owner's ExtraSpeedAddScale, but only when a player
 * exists and the difficulty is 3 or higher.
 */
using UnityEngine;
using Swift;
using DG.Tweening;

namespace Dradavio
{
    /// <summary>
    /// 怪物会随着时间的推移游戏速度变快（加速度的方式）
    /// </summary>
    public class MonsterSpeedUpByTime : MapActorFuncs
    {
        public MonsterSpeedUpByTime(Actor actor) : base(actor)
        {
        }

        public override void OnAttach()
        {
            base.OnAttach();
            SkillTimeEX.AddTimeTask(this,float.MaxValue,null,GameConfig.Instance.MonsterSpeedUpInterval,OwnerSpeedUp,false);
        }

        private void OwnerSpeedUp()
        {
            var player = Player.GetPlayer();
            if(player == null)
                return;
            if((int)player.PlayerGameData.Difficulty<3)
                return;
            // The configured value is a percentage. 5 adds 0.05 per tick, so the increases stack
            // over time.
            Owner.ExtraSpeedAddScale += (GameConfig.Instance.MonsterSpeedUpValue / 100f);
        }

        public override void OnDetach()
        {
            base.OnDetach();
        }
    }
}
