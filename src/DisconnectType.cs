/*
 * Two disconnect kinds: Only is the zero value, then Component (1).
 */
namespace Dradavio
{
    public enum DisconnectType
    {
        Only,
        Component,
    }
}
