/*
 * An abstract base for brain-control skills. While attached, it subscribes to the hub's connect
 * and disconnect brain events, which go to virtual handlers that do nothing here.
 * SkillNodeCanEffect is another hook for subclasses and is not wired to any event in this class.
 */
namespace Dradavio
{
    /// <summary>
    /// 脑部控制效果
    /// </summary>
    public abstract class ControlBrainEffect : CharacterSkill
    {
        public ControlBrainEffect(Actor actor) : base(actor)
        {
        }

        public override void OnAttach()
        {
            base.OnAttach();
            SingletonObj<EventHub>.I.OnConnectToBrain += OnConnectToBrain;
            SingletonObj<EventHub>.I.OnDisconnectFromBrain += OnDisconnectFromBrain;
        }

        /// <summary>
        /// The base leaves the ref flag as it was.
        /// </summary>
        protected virtual void SkillNodeCanEffect(SkillNode node, ref bool canEffect)
        {
        }

        protected virtual void OnConnectToBrain(Actor actor, SkillNode node)
        {
        }

        protected virtual void OnDisconnectFromBrain(Actor p, SkillNode node, BrainNode brain)
        {
        }

        public override void OnDetach()
        {
            base.OnDetach();
            // These unsubscriptions mirror OnAttach; subclasses call base so the pair stays
            // balanced.
            SingletonObj<EventHub>.I.OnConnectToBrain -= OnConnectToBrain;
            SingletonObj<EventHub>.I.OnDisconnectFromBrain -= OnDisconnectFromBrain;
        }
    }
}
