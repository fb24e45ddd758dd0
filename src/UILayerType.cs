/*
 * General is 0 and the default; Tip is 1.
 */
namespace Dradavio
{
    public enum UILayerType
    {
        General,
        Tip,
    }
}
