/*
 * Unknown is 0 and the default; Blue is 1, Red 2, all explicit.
 */
namespace Dradavio
{
    public enum PotionType
    {
        Unknown = 0,
        Blue = 1,
        Red = 2,
    }
}
