/*
 * Three outcomes, 0 to 2; None is last, so the default is TotallyReplaced.
 */
namespace Dradavio
{
    public enum ReplaceableCheck
    {
        TotallyReplaced,
        ReplacedToInventory,
        None,
    }
}
