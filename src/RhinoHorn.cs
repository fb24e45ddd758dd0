/*
 * Plain Potion subclass whose constructor only hands its id to the base.
 */
namespace Dradavio
{
    /// <summary>
    /// 犀角
    /// </summary>
    public class RhinoHorn : Potion
    {
        public RhinoHorn(int id) : base(id)
        {
        }
    }
}
