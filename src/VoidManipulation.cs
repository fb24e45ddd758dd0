/*
 * Potion subclass with no members of its own beyond the constructor.
 */
namespace Dradavio
{
    /// <summary>
    /// 虚空操控
    /// </summary>
    public class VoidManipulation : Potion
    {
        public VoidManipulation(int id) : base(id)
        {
        }
    }
}
