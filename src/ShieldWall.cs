/*
 * Potion type adding nothing to Potion; its constructor only forwards the id.
 */
namespace Dradavio
{
    /// <summary>
    /// 护盾是墙
    /// </summary>
    public class ShieldWall : Potion
    {
        public ShieldWall(int id) : base(id)
        {
        }
    }
}
