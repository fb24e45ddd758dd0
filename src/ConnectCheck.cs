namespace Dradavio
{
    public enum ConnectCheck
    {
        /// <summary>
        /// Success is the zero value; every other value names why a connect failed.
        /// </summary>
        Success = 0,
        ChildCountLimit,
        ConnectToSelf,
        AlreadyConnected,
        ChildExisted,
        SameNodeType,
        RingConnection,
        ErrorInterface,
    }
}
