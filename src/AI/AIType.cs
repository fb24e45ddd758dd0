/*
 * Names the AI kinds. Members run 0 to 9 by position, so inserting one renumbers every member
 * after it.
 */
namespace Dradavio.AI
{
    //AI类型
    public enum AIType
    {
        Dummy,
        HoldAttack
,
        Chase,
        ChaseAttack
,
        ChaseEscapeAttack
,
        FollowPlayer,
        ExplosiveBot,
        TroubleMaker,
        StinkyBug,
        ExplosiveChild
    }

}
