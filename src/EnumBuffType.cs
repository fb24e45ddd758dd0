namespace Dradavio
{
    public enum EnumBuffType
    {
        /// <summary>
        /// Starts at 1, so a buff node with an empty buff_type cell is not a Gain.
        /// </summary>
        Gain = 1,
    }
}
