/*
 * Extension methods that let any ITimeTask schedule, cancel, reset and query timers in the
 * SkillSystem's SkillComponentTime. Adding a task records its id in the owner's TaskDic, so
 * Skill.OnDetach can cancel whatever is left. Callers keep the returned id to pass to the other
 * methods.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Dradavio
{
    public static class SkillTimeEX
    {
        public static string AddTimeTask(this ITimeTask s, float lenth, Action endtask, bool removeTaskInvoke = true)
        {
            var taskid = SkillComponentTime.CreateTaskID();
            // Dictionary.Add throws on a duplicate key, so each id from CreateTaskID has to be
            // new.
            s.TaskDic.Add(taskid,endtask);
            return SingletonObj<SkillSystem>.I.GetComponet<SkillComponentTime>().AddTask(lenth, (result)=>{
                // When result is true, the id is dropped from TaskDic and endtask runs. When it is
                // false, the id stays and endtask runs only if removeTaskInvoke is true.
                if(result){
                    s.TaskDic.Remove(taskid);
                    
                }
                if(result||!result&&removeTaskInvoke){
                    //是否无论手动移除定时还是计时结束
                    endtask?.Invoke();
                }
            },taskid);
        }

        /// <summary>
        /// Repeating variant. cd is the interval handed along with task, and TaskDic stores task
        /// instead of endtask. MonsterSpeedUpByTime uses it with float.MaxValue as length.
        /// </summary>
        public static string AddTimeTask(this ITimeTask s, float lenth, Action endtask,float cd ,Action task, bool removeTaskInvoke=true)
        {
            var taskid = SkillComponentTime.CreateTaskID();
            s.TaskDic.Add(taskid,task);
            return SingletonObj<SkillSystem>.I.GetComponet<SkillComponentTime>().AddTask(lenth, cd, (result)=>{
                if(result){
                    s.TaskDic.Remove(taskid);
                    
                }
                if(result||!result&&removeTaskInvoke){
                    //是否无论手动移除定时还是计时结束
                    endtask?.Invoke();
                }
            },task,taskid);
        }

        /// <summary>
        /// TaskDic is not touched here. Entries leave it only in the callback set up by
        /// AddTimeTask.
        /// </summary>
        public static void RemovetimeTask(this ITimeTask s,string taskID)
        {
            SingletonObj<SkillSystem>.I.GetComponet<SkillComponentTime>().RemoveTask(taskID);
        }
        
        public static void ResetTask(this ITimeTask s,string taskID)
        {
            SingletonObj<SkillSystem>.I.GetComponet<SkillComponentTime>().ResetTask(taskID, false);
        }
        
        public static float CheckTaskRemainTime(this ITimeTask s,string taskID)
        {
            return CheckTaskRemainTime(taskID);
        }
        
        /// <summary>
        /// Extension on string, so a task id can be queried without an owner.
        /// </summary>
        public static float CheckTaskRemainTime(this string taskID)
        {
            return SingletonObj<SkillSystem>.I.GetComponet<SkillComponentTime>().TaskRemainTime(taskID);
        }

        public static void ChangeTaskRemainTime(this ITimeTask s,string taskID, float remainTime)
        {
            SingletonObj<SkillSystem>.I.GetComponet<SkillComponentTime>().ChangeRemainTime(taskID,remainTime);
        }
    }
}
