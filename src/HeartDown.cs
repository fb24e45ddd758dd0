/*
 * Disables a brain's link while more than one DirectTriggerNode hangs under it and re-enables it
 * otherwise, checking every brain of Player.GetPlayer() on attach and after each hub connect,
 * before-disconnect and disconnect event. Both outcomes pass the HeartCountLimitBrainEffect
 * reason, and OnDetach re-enables every brain with that same reason.
 */
namespace Dradavio
{
    ///  <summary>
    /// 心脏惩罚 当连接到大脑的节点中存在2个触发节点（不算定时生效）时，失效
    /// </summary>
    public class HeartDown : BattleEffect
    {
        public HeartDown(Actor actor) : base(actor)
        {

        }

        public override void OnAttach()
        {
            base.OnAttach();
            SingletonObj<EventHub>.I.OnConnectToBrain += OnConnectToBrain;
            SingletonObj<EventHub>.I.OnBeforeDisConnectFormParentNode += OnBeforeDisConnectFormParentNode;
            SingletonObj<EventHub>.I.OnDisconnectFromBrain += OnDisconnectFromBrain;
            CheckBrain();
        }

        void OnDisconnectFromBrain(Actor actor, SkillNode node, BrainNode brain)
        {
            CheckBrain();
        }

        void OnBeforeDisConnectFormParentNode(SkillNode node)
        {
            CheckBrain();
        }

        void OnConnectToBrain(Actor actor, SkillNode node)
        {
            CheckBrain();
        }

        public void CheckBrain()
        {
            // Reads the global player rather than Owner.
            var player = Player.GetPlayer();
            if (player == null)
                return;
            foreach (var brain in player.Brains)
            {
                Effect(brain);
            }
        }

        private void Effect(BrainNode brain)
        {
            // Skips null brains and runs only while Attach is true.
            if (brain == null || Attach == false)
                return;
            int heartCount = 0;
            brain.ForeachNodeFromParent(s => 
            {
                if(s is DirectTriggerNode)
                {
                    heartCount++;
                }
            });
            // Example: two trigger nodes disable the link; one or none enable it.
            if (heartCount > 1)
            {
                brain.LoseEffectBrainLink(BrainUnEffectReason.HeartCountLimitBrainEffect);
            }
            else
            {
                brain.EffectBrainLink(BrainUnEffectReason.HeartCountLimitBrainEffect);
            }
        }    

        public override void OnDetach()
        {
            base.OnDetach();
            SingletonObj<EventHub>.I.OnConnectToBrain -= OnConnectToBrain;
            SingletonObj<EventHub>.I.OnBeforeDisConnectFormParentNode -= OnBeforeDisConnectFormParentNode;
            SingletonObj<EventHub>.I.OnDisconnectFromBrain -= OnDisconnectFromBrain;
            // Unsubscribing happens first, so no hub event can disable a brain again after this
            // restore.
            var player = Player.GetPlayer();
            if (player == null)
                return;
            foreach (var brain in player.Brains)
            {
                brain.EffectBrainLink(BrainUnEffectReason.HeartCountLimitBrainEffect);
            }
        }
    }
}
