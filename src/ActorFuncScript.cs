/*
 * Base for named actor scripts whose methods are called by name through reflection, with a
 * parameter store keyed by actor template id. Invoke records the caller's TID in CurActorTid
 * before dispatching, and HasParam, SetParam and GetParam all read that field. Parameters
 * therefore belong to whichever template was last invoked or set. Init clears both the parameter
 * store and the method cache.
 */
using System.Collections.Generic;

namespace Dradavio
{
	public class ActorFuncScript
	{
		public string _ScriptName;
        public int CurActorTid;
        public string ScriptName { get { return _ScriptName; } }

        public bool HasParam(string paramName)
        {
            Dictionary<string, object> dic = null;
            return paramDict != null && paramDict.TryGetValue(CurActorTid, out dic) && dic.ContainsKey(paramName);
        }

        public ActorFuncScript SetParam(string paramName, object value)
        {
            if (paramDict == null)
            {
                paramDict = new Dictionary<int, Dictionary<string, object>>();
            }
            Dictionary<string, object> dic = null;
            if (paramDict.TryGetValue(CurActorTid, out dic) == false)
            {
                dic = new Dictionary<string, object>();
                paramDict[CurActorTid] = dic;
            }
            dic[paramName] = value;
            return this;
        }

        /// <summary>
        /// Missing dictionaries or keys yield default(T). A stored value of another type throws
        /// InvalidCastException, e.g. a boxed int read as long.
        /// </summary>
        public T GetParam<T>(string paramName)
        {
            Dictionary<string, object> dic = null;
            object value;
            if (paramDict != null && paramDict.TryGetValue(CurActorTid, out dic) && dic.TryGetValue(paramName, out value))
            {
                return (T)value;
            }
            else
            {
                return default(T);
            }
        }

        Dictionary<string, ScriptMethodInfo> methodDict;

		public Dictionary<int, Dictionary<string, object>> paramDict;

		/**
		 * name like ActorAttack actorStandByScript(Actor contians)
		 * **/
		public void Init(string name)
		{
			_ScriptName = name;
			paramDict = null;
			methodDict = null;
		}

		public object Invoke(int actorTid, string methodName, params object[] parameters)
		{
            CurActorTid = actorTid;
			ScriptMethodInfo info = null;
			// Only methods confirmed by ReflectionUtil are cached. An unknown name returns null
			// without caching, so the existence check repeats on every such call.
			if (methodDict == null || methodDict.ContainsKey(methodName) == false)
			{
				if (!ReflectionUtil.InstanceMethodExists(this, methodName))
				{
					return null;
				}
				info = new ScriptMethodInfo(this, methodName);
				if (methodDict == null)
				{
					methodDict = new Dictionary<string, ScriptMethodInfo>();
				}
				methodDict.Add(methodName, info);
			}
			else
			{
				info = methodDict[methodName];
			}
			return info.Invoke(parameters);
		}

		public virtual void Interact(Actor actor) { }

        public virtual void Pushing(Actor actor) { }
    }
}
