namespace AnimationDradavio
{
    /// <summary>
    /// Imported with using static by AreaEffect; nothing of it is used there yet.
    /// </summary>
    public static class AnimationTools
    {
    }
}
