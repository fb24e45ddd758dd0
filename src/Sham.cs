/*
 * Potion subclass with no overrides, built only from its id.
 */
namespace Dradavio
{
    /// <summary>
    /// 虚张声势
    /// </summary>
    public class Sham : Potion
    {
        public Sham(int id) : base(id)
        {
        }
    }
}
