namespace AnimationDradavio
{
    /// <summary>
    /// What AnimationStatesManager.StatesChange reports about a state: it started playing, or it
    /// reached its length.
    /// </summary>
    public enum AnimationStatesStates
    {
        Start,
        End,
    }
}
