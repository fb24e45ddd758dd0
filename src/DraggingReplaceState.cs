namespace Dradavio
{
    public enum DraggingReplaceState
    {
        /// <summary>
        /// Default is the zero value: no drag mark.
        /// </summary>
        Default = 0,
        Forbid = 1,
        Permit = 2,
        /// <summary>
        /// The workshop's names: PartialReplaced is set when the drop is refused and shows as Forbid,
        /// TotallyReplaced when it is allowed and shows as Permit.
        /// </summary>
        PartialReplaced = Forbid,
        TotallyReplaced = Permit,
    }
}
