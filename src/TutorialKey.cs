namespace Dradavio
{
    /// <summary>
    /// Tutorial.csv ids of the battle topics, passed straight to UITutorial.AutoShowUI(int), so
    /// they are int constants (see TutorialType for the others).
    /// </summary>
    public static class TutorialKey
    {
        public const int DropedCells = 2;
    }
}
