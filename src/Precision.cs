/*
 * Declares a Potion type that only passes its id to the base.
 */
namespace Dradavio
{
    /// <summary>
    /// 精准
    /// </summary>
    public class Precision : Potion
    {
        public Precision(int id) : base(id)
        {
        }
    }
}
