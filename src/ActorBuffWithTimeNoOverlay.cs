/*
 * Timed actor buff whose maximum overlay count is always 1, whatever MaxLayer holds.
 */
using Swift;

namespace Dradavio
{
    /// <summary>
    /// 同一个Actor，效果不叠加
    /// </summary>
    public class ActorBuffWithTimeNoOverlay : ActorBuffWithTime
    {
        public ActorBuffWithTimeNoOverlay(Actor actor) : base(actor)
        {

        }

        public override int GetMaxOverLay => 1;
    }
}
