/*
 * Declares a Potion type; every behaviour comes from the Potion base.
 */
namespace Dradavio
{
    /// <summary>
    /// 废料利用
    /// </summary>
    public class Scrap : Potion
    {
        public Scrap(int id) : base(id)
        {
        }
    }
}
