/*
 * Holds one actor's list of pluggable function scripts, tagged with the actor's TID. AddFunc
 * stamps the TID onto each script before storing it, and lookups match on ScriptName. Invoke
 * routes a named method call to one script, while InvokeAllFunc and Interact send the same call to
 * every stored script in the order they were added.
 */
using System.Collections.Generic;

namespace Dradavio
{
    // 虚拟角色脚本代理， 每个虚拟角色都持有一个， 用于对actor进行功能扩展
    // 一个功能模块
    public class ActorScriptAgent
    {
        public int TID;
        private List<ActorFuncScript> Scripts;

        public ActorScriptAgent(int tid)
        {
            TID = tid;
            Scripts = new List<ActorFuncScript>();
        }

        /// <summary>
        /// AI功能由 AI模块ActorBrainScript 提供
        /// </summary>
        /// <param name="script"></param>
        public void AddFunc(ActorFuncScript script)
        {
            // Stamps the owner's TID so the script is tied to this actor; there is no duplicate
            // check, so two scripts with the same ScriptName can both be stored.
            script.CurActorTid = TID;
            Scripts.Add(script);
        }
        
        /// <summary>
        /// 获取功能模块
        /// </summary>
        /// <param name="funcUid"></param>
        /// <returns></returns>
        public ActorFuncScript GetFuncScript(string funcUid)
        {
            // Returns the first script added under this name, or null if none matches.
            return Scripts.Find(_s => _s.ScriptName == funcUid);
        }

        /// <summary>
        /// 调用某个功能模块方法
        /// </summary>
        /// <param name="funcUid"></param>
        /// <param name="methodName"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public object Invoke(string funcUid, string methodName, params object[] parameters)
        {
            ActorFuncScript funcScript = GetFuncScript(funcUid);
            if (funcScript == null)
            {
                // A missing script and a method that itself returns null both give null here, so
                // callers cannot tell the two apart.
                return null;
            }
            return funcScript.Invoke(TID, methodName, parameters);
        }

        /// <summary>
        /// 让所有模块都调用播报某个方法
        /// </summary>
        /// <param name="methodName"></param>
        /// <param name="parameters"></param>
        public void InvokeAllFunc(string methodName, params object[] parameters)
        {
            foreach (ActorFuncScript funcScript in Scripts)
            {
                funcScript.Invoke(TID, methodName, parameters);
            }
        }

        public void Interact(Actor actor)
        {
            foreach (ActorFuncScript funcScript in Scripts)
            {
                funcScript.Interact(actor);
            }
        }
    }
}
