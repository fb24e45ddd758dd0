namespace Dradavio
{
    public enum CompatibleState
    {
        /// <summary>
        /// Default is the zero value: no compatibility mark is shown.
        /// </summary>
        Default = 0,
        /// <summary>
        /// Fits fully; children can be kept.
        /// </summary>
        Fully = 1,
        /// <summary>
        /// Fits, but the displaced node goes to the inventory.
        /// </summary>
        Front = 2,
        /// <summary>
        /// Does not fit; the icon is greyed.
        /// </summary>
        None = 3,
        /// <summary>
        /// Full, Partial and Forbidden (the workshop's names) and Yes, Warning and No (UIMyOrgan's)
        /// are the same three states as Fully, Front and None, so the icons show them alike.
        /// </summary>
        Full = Fully,
        Partial = Front,
        Forbidden = None,
        Yes = Fully,
        Warning = Front,
        No = None,
    }
}
