namespace Dradavio
{
    public enum EnumActorContent
    {
        /// <summary>
        /// Organ is a skill node; contentID is its SkillNode.csv id.
        /// </summary>
        Organ,
    }
}
