namespace Dradavio
{
    /// <summary>
    /// An Experiment.csv id seen as a value (CsvExperiment.experiment); the code names none.
    /// </summary>
    public enum Experiment
    {
    }
}
