/*
 * Root of the skill types. It tracks attach state, a FreezeMsg flag that subclass handlers check
 * before reacting, and a dictionary of the time task ids this skill owns. Detaching cancels every
 * task left in that dictionary. CanDamageTarget uses the owner's enemy test for map skills and
 * returns true otherwise.
 */
using System.Collections.Generic;
using System.Linq;
using Swift;
using UnityEngine;

namespace Dradavio
{
    public abstract class Skill : ITimeTask
    {
        public Actor Releaser;
        public bool Attach;

        public bool FreezeMsg;
        protected bool freeze_time;
        
        public bool BattleEnd => MapSceneManager.CurMapScene == null || MapSceneManager.CurMapScene.BattleEnd;

        public virtual void OnAttach()
        {
            Attach = true;
        }

        public virtual void OnDetach()
        {
            Attach = false;
            OnRemoveTask();
        }

        public virtual void OnRemoveTask()
        {
            // Looping over a copy of the keys keeps the loop valid if a removal changes the
            // dictionary.
            foreach (var taskId in skillTaskDic.Keys.ToArray())
                this.RemovetimeTask(taskId);
        }

        public bool FreezeTime
        {
            get { return freeze_time; }
            set { freeze_time = value; }
        }

        protected Dictionary<string, System.Action> skillTaskDic = new Dictionary<string, System.Action>();
        /// <summary>
        /// Exposed through ITimeTask so SkillTimeEX can add and remove entries.
        /// </summary>
        public Dictionary<string, System.Action> TaskDic => skillTaskDic;

        public virtual bool CanDamageTarget(Actor target)
        {
            var mapSkill = this as MapActorSkill;
            if (mapSkill == null)
            {
                return true;
            }

            return mapSkill.Owner.IsEnemy(target); 
        }

        //是否添加效果的判断
        public bool CanAddHitEffect = true;

        public void AddHitEffect(Actor target, int layerNum,SkillHitWrap hitWrap=null)
        {
        }

        public virtual void OnUpdate(float deltaTime)
        {
        }
    }
}
