namespace Dradavio
{
    /// <summary>
    /// Base of the trigger interfaces an effect node looks for among its children
    /// (SkillEffectNode.GetTrigggerChildNodes).
    /// </summary>
    public interface ITriggerBase
    {
    }
}
