/*
 * Potion subclass with no behaviour of its own beyond Potion.
 */
namespace Dradavio
{
    /// <summary>
    /// 强化元素效果
    /// </summary>
    public class PSInc : Potion
    {
        public PSInc(int id) : base(id)
        {
        }
    }
}
