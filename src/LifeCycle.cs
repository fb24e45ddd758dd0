/*
 * Potion that, on each add, raises the player's SufferDamageAddScale by one and, while attached,
 * heals the owner by 1 HP whenever the hub reports a potion of the same owner being newly added or
 * stacked.
 */
namespace Dradavio
{
    public class LifeCycle : Potion
    {
        public LifeCycle(int id) : base(id)
        {
        }

        public override void EffectOnAdd()
        {
            base.EffectOnAdd();
            // Applied once per add, so three stacks add 3 in total to the scale.
            Owner.SufferDamageAddScale += 1;
        }
        public override void OnAttach()
        {
            base.OnAttach();
            SingletonObj<EventHub>.I.OnAddPotion += OnAddPotion;
            SingletonObj<EventHub>.I.OnPotionAddCount += OnPotionAddCount;
        }

        /// <summary>
        /// Fires when an existing potion's count grows; potions owned by another actor are skipped.
        /// </summary>
        private void OnPotionAddCount(Potion obj)
        {
            if (obj.Owner != Owner)
            {
                return;
            }
            SingletonObj<ActorManager>.I.ActorAddHP(Owner, 1);
        }

        /// <summary>
        /// Fires when a new potion is added; same owner filter and the same 1 HP heal as the
        /// stacking case.
        /// </summary>
        private void OnAddPotion(Potion obj)
        {
            if (obj.Owner != Owner)
            {
                return;
            }
            SingletonObj<ActorManager>.I.ActorAddHP(Owner, 1);
        }

        public override void OnDetach()
        {
            base.OnDetach();
            // Both handlers are removed to mirror OnAttach, so no heals happen after detach.
            SingletonObj<EventHub>.I.OnAddPotion -= OnAddPotion;
            SingletonObj<EventHub>.I.OnPotionAddCount -= OnPotionAddCount;
        }
    }
}
