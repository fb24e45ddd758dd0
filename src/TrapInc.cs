/*
 * Potion type with no overrides; all of its behaviour lives in Potion.
 */
namespace Dradavio
{
    /// <summary>
    /// 诡雷
    /// </summary>
    public class TrapInc : Potion
    {
        public TrapInc(int id) : base(id)
        {
        }
    }
}
