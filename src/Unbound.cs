/*
 * Plain Potion type adding nothing beyond its id-forwarding constructor.
 */
namespace Dradavio
{
    /// <summary>
    /// 无限制
    /// </summary>
    public class Unbound : Potion
    {
        public Unbound(int id) : base(id)
        {
        }
    }
}
