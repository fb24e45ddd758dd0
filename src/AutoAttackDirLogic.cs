namespace Dradavio
{
    public enum AutoAttackDirLogic
    {
        /// <summary>
        /// Randoom is the zero value, the one an empty attacklogic cell gives.
        /// </summary>
        Randoom = 0,
        Farthest,
        Nearthest,
        Most,
        HPlowest,
        SpecialBuff,
        RandomEnemy,
    }
}
