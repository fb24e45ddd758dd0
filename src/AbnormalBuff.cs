/*
 * Timed buff base for abnormal effects; AddBuffLayer ignores it while it is detached.
 */
using Swift;

namespace Dradavio
{
    public class AbnormalBuff : ActorBuffWithTime
    {
        public AbnormalBuff(Actor actor) : base(actor)
        {
        }
    }
}
