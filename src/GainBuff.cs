/*
 * Shared timed base for gain buffs; it adds nothing to ActorBuffWithTime.
 */
namespace Dradavio
{
    /// <summary>
    /// 正面buff
    /// </summary>
    public class GainBuff : ActorBuffWithTime
    {
        public GainBuff(Actor actor) : base(actor)
        {
            
        }

        
    }
}
