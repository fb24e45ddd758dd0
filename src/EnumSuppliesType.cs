/*
 * Four supply kinds: HP (0), then SHD, Magnet and Freeze (3).
 */
namespace Dradavio
{
    public enum EnumSuppliesType
    {
        HP,
        SHD,
        Magnet,
        Freeze,
    }
}
