namespace AnimationDradavio
{
    /// <summary>
    /// 动画事件Key
    /// Keys of ActorAnimationStateEventBroadcast.AddAction; each names the broadcast method that
    /// animation clip events call, except NofityShowFailResult, which EvokeFailUI raises.
    /// </summary>
    public static class AnimationMotionEvent
    {
        public const string SkillPreMotionEnd = "SkillPreMotionEnd";
        public const string NotifySkillCal = "NotifySkillCal";
        public const string NofityShowFailResult = "NofityShowFailResult";
    }
}
