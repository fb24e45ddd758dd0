/*
 * Declares a Potion subclass whose constructor only hands the id upward.
 */
namespace Dradavio
{
    /// <summary>
    /// 带刺陷阱
    /// </summary>
    public class TrapTeleport : Potion
    {
        public TrapTeleport(int id) : base(id)
        {
        }
    }
}
