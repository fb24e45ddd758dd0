/*
 * Lists the chest tiers passed with chest rewards: Bronze, Silver, Gold.
 */
namespace Dradavio
{
    public enum ChestType
    {
        Bronze,
        Silver,
        Gold,
    }
}
