// Stand-in for UnityEngine (Unity engine): LogType and ILogger. Holds only what src/ calls.
namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public interface ILogger
    {
        bool logEnabled { get; set; }
    }
}
