namespace Dradavio
{
    public enum AudioType
    {
        /// <summary>
        /// None is the zero value. Audio.csv names the type.
        /// </summary>
        None = 0,
        StartBgm,
        BattleBgm,
        SoundEffect,
    }
}
