namespace Dradavio
{
    /// <summary>
    /// Base of the effect interfaces a trigger node looks for among its children
    /// (SkillTriggerNode.GetEffectChildNodes).
    /// </summary>
    public interface IEffectBase
    {
    }
}
