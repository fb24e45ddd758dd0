/*
 * Runs timed skill tasks each frame and ticks unfrozen skills. Tasks are kept by id, each with a
 * total length and a repeat interval; OnUpdate advances both counters, queues the ids that tick or
 * finish, and runs the queued work after the loop. Finished tasks leave through RemoveTask, which
 * calls TimeEnd (a last tick, then EndTaskAction(true)); early removal calls EndTaskAction(false).
 */
using System;
using System.Collections.Generic;

namespace Dradavio
{
    /// <summary>
    /// 管理技能计时触发
    /// </summary>
    public class SkillComponentTime : SkillComponent, IUpdate
    {
        /// <summary>
        /// Active tasks keyed by id. Adding with an existing id replaces the old entry without
        /// calling its EndTaskAction.
        /// </summary>
        private Dictionary<string, SkillTimeTask> DicSkillTask =
            new Dictionary<string, SkillTimeTask>();

        /// <summary>
        /// Ids that reached their length this frame; they are removed after the dictionary loop.
        /// </summary>
        private List<string> RemoveTaskIDs = new List<string>();

        public override void Init()
        {
            GameDriver.I.RegUpdate(this);
        }

        /// <summary>
        /// 无节点连接线条件的技能，需要移除任务直接调用endTask传入false
        /// </summary>
        /// <param name="lenth"></param>
        /// <param name="endtask"></param>
        /// <param name="taskID"></param>
        public string AddTask(float lenth, Action<bool> endtask, string taskID)
        {
            if (DicSkillTask.ContainsKey(taskID))
            {
                UnityEngine.Debug.Log("repeat taskid " + taskID);
            }

            var task = ObjectPool<SkillTimeTask>.I.Get();

            task.CDCount = 0;
            task.Count = 0;
            // With no CDTask and a CD equal to the length, this overload only ends the task: after
            // lenth seconds, EndTaskAction receives true.
            task.CD = lenth;
            task.Lenth = lenth;
            task.ID = taskID;
            task.EndTaskAction = endtask;

            DicSkillTask[taskID] = task;
            
            return taskID;
        }

        public static string CreateTaskID()
        {
            return Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// Periodic form: task runs each time CDCount exceeds cd, and the whole task ends after
        /// lenth seconds.
        /// </summary>
        public string AddTask(float lenth, float cd, Action<bool> endTask, Action task, string taskID)
        {
            if (DicSkillTask.ContainsKey(taskID))
            {
                UnityEngine.Debug.Log("repeat taskid " + taskID);
            }
            
            var tk = ObjectPool<SkillTimeTask>.I.Get();

            tk.CDCount = 0;
            tk.Count = 0;
            tk.CD = cd;
            tk.Lenth = lenth;
            tk.ID = taskID;
            tk.CDTask = task;
            tk.EndTaskAction = endTask;

            DicSkillTask[taskID] = tk;

            return taskID;
        }

        public void RemoveTask(string taskID)
        {
            if (string.IsNullOrEmpty(taskID)) return;
            if (!DicSkillTask.ContainsKey(taskID))
                return;

            if (!DicSkillTask.TryGetValue(taskID, out var t))
                return;

            // The entry is removed before any callback runs, so a callback that removes or re-adds
            // the same id sees the entry already gone.
            DicSkillTask.Remove(taskID);

            // End is set only by OnUpdate when the length is reached; any other removal counts as
            // early and reports false.
            if (t.End)
            {
                t.TimeEnd();
            }
            else
            {
                t.TaskRemoveTimeNotEnd();
            }
        }

        public void OnUpdate(float dt)
        {
            for (int ii = 0; ii < Skills.Count; ii++)
            {
                var s = Skills[ii];
                if (!s.FreezeTime)
                {
                    s.OnUpdate(dt);
                }
            }

            foreach (var kv in DicSkillTask)
            {
                var task = kv.Value;

                // Both counters grow by dt. CDCount is reset on each tick; Count changes otherwise
                // only through ResetTask or ChangeRemainTime.
                task.CDCount += dt;
                task.Count += dt;
                // Reaching the length wins over a tick in the same frame. The tick test is strict,
                // so with CD 1 and dt 0.5 the tick fires at 1.5, not 1.0, and the excess is
                // dropped.
                if (task.Count >= task.Lenth || task.CDCount > task.CD)
                {
                    if (task.Count >= task.Lenth)
                    {
                        // The id is also queued for an effect, but the End check below skips it;
                        // the final tick comes from TimeEnd during removal.
                        EffectTaskIDs.Add(task.ID);
                        task.End = true;
                        RemoveTaskIDs.Add(task.ID);
                    }
                    else if (task.CDCount > task.CD)
                    {
                        EffectTaskIDs.Add(task.ID);
                        task.CDCount = 0;
                    }
                }
                
                if (String.IsNullOrEmpty(task.ID))
                {
                    UnityEngine.Debug.LogError("has null task id");
                }
            }

            // Queued work runs after the foreach ends, so callbacks can add or remove tasks
            // without changing the dictionary while it is being enumerated.
            if (EffectTaskIDs.Count > 0)
            {
                for (int i = 0; i < EffectTaskIDs.Count; i++)
                {
                    var id = EffectTaskIDs[i];
                    if (string.IsNullOrEmpty(id)) continue;
                    // A task removed or finished by an earlier callback in this frame is skipped.
                    if (!DicSkillTask.TryGetValue(id, out var tk) || tk.End) continue;
                    tk.Effect();
                }

                EffectTaskIDs.Clear();
            }

            if (RemoveTaskIDs.Count > 0)
            {
                for (int i = 0; i < RemoveTaskIDs.Count; i++)
                {
                    var id = RemoveTaskIDs[i];
                    if (string.IsNullOrEmpty(id)) continue;
                    if (!DicSkillTask.TryGetValue(id, out var tk)) continue;
                    RemoveTask(tk.ID);
                }

                RemoveTaskIDs.Clear();
            }
        }

        List<string> EffectTaskIDs = new List<string>();

        /// <summary>
        /// Restarts the task's length countdown; the interval counter keeps running unless
        /// clearCDCount is true.
        /// </summary>
        public void ResetTask(string taskid, bool clearCDCount = false)
        {
            if (string.IsNullOrEmpty(taskid)) return;
            if(!DicSkillTask.TryGetValue(taskid, out var task)) return;
            if (clearCDCount)
                task.CDCount = 0;
            task.Count = 0;
        }
        
        /// <summary>
        /// Seconds until the task ends, or 0 when the id is unknown; a task of length 5 after 2
        /// seconds gives 3.
        /// </summary>
        public float TaskRemainTime(string taskid)
        {
            if (DicSkillTask.TryGetValue(taskid, out var task))
            {
                return task.Lenth - task.Count;
            }

            return 0;
        }

        /// <summary>
        /// 计时任务修改剩余时间。调整为终点前RemainTime秒回调effect执行效果
        /// </summary>
        /// <param name="taskid"></param>
        /// <param name="remainTime"></param>
        public void ChangeRemainTime(string taskid, float remainTime)
        {
            // Negative times are ignored, and a value above the length is clamped: with length 10,
            // a value of 15 sets Count to 0 and a value of 3 sets Count to 7. CDCount is left
            // unchanged.
            if (remainTime < 0) return;
            
            if (DicSkillTask.TryGetValue(taskid, out var task))
            {
                if(remainTime > task.Lenth)
                    remainTime = task.Lenth;
                
                task.Count = task.Lenth - remainTime;
            }
        }
    }

    /// <summary>
    /// Pooled record of one timed task; OnRelease wipes every field so that a reused instance
    /// starts blank.
    /// </summary>
    public class SkillTimeTask : IPoolItemWithInitialCapacity
    {
        public Action CDTask;
        public Action<bool> EndTaskAction;
        public string ID;
        public float Lenth;
        public float Count;
        public float CD;
        public float CDCount;
        public bool End;

        public class Pool : ObjectPool<SkillTimeTask>
        {
            protected override bool initialStack
            {
                get { return true; }
            }

            protected override int initialCapacity
            {
                get { return 200; }
            }

            protected override SkillTimeTask CreateNewOne()
            {
                return new SkillTimeTask();
            }
        }

        public void UpDate(float dt)
        {
        }

        public void Effect()
        {
            CDTask?.Invoke();
        }

        /// <summary>
        /// 任务时间结束 技能可以前往解决加/减的buff等一次性问题
        /// </summary>
        public void TimeEnd()
        {
            // The finishing frame runs the periodic action once more before EndTaskAction(true).
            this.CDTask?.Invoke();

            this.EndTaskAction?.Invoke(true);
        }

        /// <summary>
        /// 任务没结束时就被移除 一般是技能节点被击落溢出 需要移除任务
        /// </summary>
        public void TaskRemoveTimeNotEnd()
        {
            this.EndTaskAction?.Invoke(false);
        }
        
        public bool release = true;
        public void OnGet()
        {
            this.release = false;
        }
        
        public void OnRelease()
        {
            
            this.CDTask = null;
            this.EndTaskAction = null;
            this.ID = null;
            this.Lenth = 0;
            this.Count = 0;
            this.CD = 0;
            this.CDCount = 0;
            this.End = false;
            this.release = true;
            
        }

        public void OnInitialCreate() { }
    }
}
