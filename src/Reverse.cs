/*
 * Potion type with no members of its own beyond the id constructor.
 */
namespace Dradavio
{
    /// <summary>
    /// 逆反灾难
    /// </summary>
    public class Reverse : Potion
    {
        public Reverse(int id) : base(id)
        {
        }
    }
}
