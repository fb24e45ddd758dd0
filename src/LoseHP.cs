/*
 * Makes its owner lose a fixed amount of HP whenever a battle starts. It subscribes to the
 * battle-start event on attach and unsubscribes on detach, so a removed effect stops firing.
 */
using UnityEngine;

namespace Dradavio
{
    public class LoseHP : BattleEffect, IBattleStartLoseHP
    {
        public LoseHP(Actor actor) : base(actor)
        {
            
        }

        public override void OnAttach()
        {
            base.OnAttach();
            
            SingletonObj<EventHub>.I.OnBattleStart += OnBattleStart;
        }

        /// <summary>
        /// The cast truncates toward zero, so a scaled value of 3.7 costs 3 HP.
        /// </summary>
        public int LoseValue => (int)Property_Value_Divide10000;

        void OnBattleStart(MapRoomData obj)
        {
            if (BattleEnd) return;

            if (Owner.State != ActorState.Alive) return;
            
            SingletonObj<ActorManager>.I.ActorLoseHP(Owner, LoseValue);
        }

        public override void OnDetach()
        {
            base.OnDetach();
            
            SingletonObj<EventHub>.I.OnBattleStart -= OnBattleStart;
        }
    }
}
