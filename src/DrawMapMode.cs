namespace Dradavio
{
    public enum DrawMapMode
    {
        /// <summary>
        /// MainMap is 0: the screens that draw the main map declare the property without setting it.
        /// </summary>
        MainMap = 0,
        OtherMap,
        Drag,
        ComponentInventory,
    }
}
