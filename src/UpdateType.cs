/*
 * Never is 0, so an unassigned UpdateType means Never; Frame is 1.
 */
namespace Dradavio
{
    public enum UpdateType
    {
        Never, Frame
    }
}
