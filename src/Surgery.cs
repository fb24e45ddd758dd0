/*
 * Declares a Potion type with no behaviour beyond the base class.
 */
namespace Dradavio
{
    /// <summary>
    /// 手术刀
    /// </summary>
    public class Surgery : Potion
    {
        public Surgery(int id) : base(id)
        {
        }
    }
}
