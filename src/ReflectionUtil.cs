/*
 * Creates objects and calls public methods by name through reflection. Type names go through
 * Type.GetType, so types outside the calling assembly and the core library need assembly-qualified
 * names. The Exists methods let callers check for a public static or instance method before
 * invoking it.
 */
using System;
using System.Reflection;

namespace Dradavio
{
    public static class ReflectionUtil
    {
        public static T New<T>(string className) where T : class, new()
        {
            Type type = Type.GetType(className);
            if (type == null)
                throw new Exception("Type not found: " + className);
            // Calls the first constructor that reflection reports, passing no arguments; a missing
            // type throws instead of returning null.
            return (T)type.GetConstructors()[0].Invoke(null);
        }

        public static object InvokeStaticMethod(string typeFullName, string methodName ,params object[] parameters)
        {
            return GetStaticMethod(typeFullName, methodName).Invoke(null, parameters);
        }
        public static object InvokeInstanceMethod(object obj, string methodName, params object[] parameters)
        {
            return GetInstanceMethod(obj, methodName).Invoke(obj, parameters);
        }

        private static MethodInfo GetStaticMethod(string typeFullName, string methodName)
        {
            var type = Type.GetType(typeFullName);
            if (type == null)
                return null;
            // FlattenHierarchy lets public static methods declared on base types be found; an
            // overloaded name makes GetMethod throw AmbiguousMatchException.
            return type.GetMethod(methodName, BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
        }
        public static bool StaticMethodExists(string typeFullName, string methodName)
        {
            return GetStaticMethod(typeFullName, methodName) != null;
        }
        
        private static MethodInfo GetInstanceMethod(object obj, string methodName)
        {
            return obj.GetType().GetMethod(methodName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.FlattenHierarchy);
        }
        public static bool InstanceMethodExists(object obj, string methodName)
        {
            return GetInstanceMethod(obj, methodName) != null;
        }
    }
}
