/*
 * Room shapes run 0 to 9 by position; unKnow is pinned at 100.
 */
namespace Dradavio
{
    public enum MapRoomType
    {
        nomal,
        wide,
        tall,
        L1,
        L2,
        L3,
        L4,
        Large,
        Three,
        L200_W160,
        unKnow = 100,
    }
}
