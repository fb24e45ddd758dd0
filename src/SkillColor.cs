namespace Dradavio
{
    /// <summary>
    /// Colour of a skill node, named by PlayerManager's node filter alias.
    /// </summary>
    public enum SkillColor
    {
        None,
    }
}
