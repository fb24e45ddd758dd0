namespace Dradavio
{
    public enum EnumPropertyUnit
    {
        /// <summary>
        /// undefine is the zero value, the one an empty frproperty_unit cell gives.
        /// </summary>
        undefine = 0,
        frequency,
        time,
        Interval,
    }
}
