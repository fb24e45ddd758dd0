namespace Dradavio
{
    public enum ExperimentTargetType
    {
        /// <summary>
        /// Experiment.csv gives targets as numbers; Unknow is 0.
        /// </summary>
        Unknow = 0,
        Player = 1,
        NormalEnemy = 2,
        EliteEnemy = 3,
        Boss = 4,
    }
}
