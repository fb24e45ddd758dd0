/*
 * Declares a Potion type that only passes its id to Potion.
 */
namespace Dradavio
{
    /// <summary>
    /// 智者之柄
    /// </summary>
    public class WisdomHilt : Potion
    {
       public WisdomHilt(int id) : base(id)
        {
        }
    }
}
