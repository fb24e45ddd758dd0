/*
 * Binds a script instance to a method name, so ActorFuncScript can cache the pairing and later
 * call it through ReflectionUtil with the given arguments.
 */
namespace Dradavio
{
    public class ScriptMethodInfo
    {
        public ActorFuncScript scriptObj;
        public string methodName;
        public ScriptMethodInfo(ActorFuncScript scriptObj, string mName)
        {
            this.scriptObj = scriptObj;
            methodName = mName;
        }
        /// <summary>
        /// Passes the stored instance and name on each call; no delegate or MethodInfo is kept
        /// here.
        /// </summary>
        public object Invoke(params object[] parameters)
        {
            return ReflectionUtil.InvokeInstanceMethod(scriptObj, methodName, parameters);
        }
        bool Check(string name, string checker) //name 本体 checker检查名
        {
            if (checker == "*")
            {
                return true;
            }
            string[] cks = checker.Split(';');
            for (int i = 0; i < cks.Length; i++)
            {
                if (cks[i].EndsWith("_", System.StringComparison.Ordinal) && name.StartsWith(cks[i], System.StringComparison.Ordinal))
                {
                    return true;
                }
                if (cks[i].StartsWith("_", System.StringComparison.Ordinal) && name.EndsWith(cks[i], System.StringComparison.Ordinal))
                {
                    return true;
                }
                if (name == cks[i])
                {
                    return true;
                }
            }
            return false;
        }
    }
}
