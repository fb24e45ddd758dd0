/*
 * Declares a Potion type with no overrides; the id goes to the base.
 */
namespace Dradavio
{
    /// <summary>
    /// 再生
    /// </summary>
    public class Recycle : Potion
    {
        public Recycle(int id) : base(id)
        {
        }
    }
}
