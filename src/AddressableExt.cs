namespace Dradavio
{
    /// <summary>
    /// Imported with using static by UIMyOrgan; nothing of it is used there yet.
    /// </summary>
    public static class AddressableExt
    {
    }
}
