namespace Dradavio
{
    public enum EnumDynamicScaleType
    {
        /// <summary>
        /// None is the zero value: the range keeps its scale.
        /// </summary>
        None = 0,
        ChangeBig,
        ChangeSmall,
    }
}
