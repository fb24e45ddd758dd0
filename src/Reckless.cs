/*
 * Potion subclass that adds nothing beyond forwarding its id to Potion.
 */
namespace Dradavio
{
    /// <summary>
    /// 无所畏惧
    /// </summary>
    public class Reckless : Potion
    {
        public Reckless(int id) : base(id)
        {
        }
    }
}
