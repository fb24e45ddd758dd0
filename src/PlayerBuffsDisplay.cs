/*
 * Keeps a list of buff icons and subscribes to the shared EventHub's buff add and remove events
 * from Awake until OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dradavio
{
    public class PlayerBuffsDisplay : MonoBehaviour
    {
        [SerializeField] private Transform BuffListTrans;
        private List<BuffIcon> BuffIcons = new List<BuffIcon>();
        private Player Player => Player.GetPlayer();
        private void Awake()
        {
            SingletonObj<EventHub>.I.OnAddActorBuff += OnAddActorBuff;
            SingletonObj<EventHub>.I.OnRemoveActorBuff += OnRemoveActorBuff;
        }
        public void ShowData()
        {
            // Destroys every child under the buff list container.
            BuffListTrans.DestroyAllChildren();
        }
        private void CreateBuffIcon(ActorBuff buff)
        {

        }
        private void OnAddActorBuff(ActorBuff buff)
        {

        }
        private void OnRemoveActorBuff(ActorBuff buff)
        {
            // Ignores buffs owned by any actor other than the current player.
            if (buff.Owner != this.Player) return;
            foreach (var x in BuffIcons)
            {
                if (x.Buff == buff)
                {
                    // Destroys only the first icon that holds this buff.
                    Object.Destroy(x.gameObject);
                    return;
                }
            }
        }


        /// <summary>
        /// Unsubscribing here keeps the hub from calling into a destroyed component.
        /// </summary>
        private void OnDestroy()
        {
            SingletonObj<EventHub>.I.OnAddActorBuff -= OnAddActorBuff;
            SingletonObj<EventHub>.I.OnRemoveActorBuff -= OnRemoveActorBuff;
        }
    }
}
