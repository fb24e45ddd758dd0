namespace Dradavio
{
    /// <summary>
    /// Tutorial.csv ids of the workshop topics, passed straight to UITutorial.AutoShowUI(int),
    /// so they are int constants. The other topics are 1, 3 and 5 (battle start and the first
    /// two level rewards) and TutorialKey.DropedCells (2).
    /// </summary>
    public static class TutorialType
    {
        public const int Brain = 4;
        public const int NodeAttenuation = 6;
    }
}
