/*
 * Plain Potion subclass; the constructor just passes its id along.
 */
namespace Dradavio
{
    /// <summary>
    /// 镇压
    /// </summary>
    public class Suppress : Potion
    {
        public Suppress(int id) : base(id)
        {
        }
    }
}
