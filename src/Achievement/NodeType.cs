namespace Dradavio.Achievement
{
    public enum NodeType
    {
        /// <summary>
        /// A SkillNode.csv node_type number (the numbers of SkillNodeIndex): Step is the charge
        /// organ (5), Star the melee organ (17).
        /// </summary>
        Step = 5,
        Star = 17,
    }
}
