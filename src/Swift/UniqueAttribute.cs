using System;

namespace Swift
{
    /// <summary>
    /// Marks a Component class that Core may host once only.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
    public class UniqueAttribute : Attribute
    {
    }
}
