/*
 * Fans every skill add and remove out to a fixed list of components, in the order Init builds
 * them: AI, time, actor buff, projectile auto-fire, cooldown. Init must run before skills are
 * added, because the list starts empty.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dradavio
{
    public class SkillSystem : SingletonObj<SkillSystem>
    {
        List<SkillComponent> Components = new List<SkillComponent>();

        public void Init()
        {
            // ai计算
            var ai = new SkillCompoentAI();
            Components.Add(ai);
            var time = new SkillComponentTime();
            Components.Add(time);
            //2. Buff 相关
           var bufComponent = new SkillCompoentActorBuff();
            Components.Add(bufComponent);
            //3. 自动攻击相关
            var autofire = new ProjecttileSkillAutoFireCompoent();
            Components.Add(autofire);
            var cd = new SkillComponentCooldown();
            Components.Add(cd);

            foreach (var t in Components)
            {
                t.Init();
            }
        }

        public void AddSkill(Skill s)
        {
            foreach (var t  in Components)
            {
                t.AddSkill(s);
            }
        }

        public void RemoveSkill(Skill s)
        {
            foreach (var t in Components)
            {
                t.RemoveSkill(s);
            }
        }

        /// <summary>
        /// Returns the first component assignable to T, so a base type matches whichever subclass
        /// comes first. When none matches, it logs an error and returns null.
        /// </summary>
        public T GetComponet<T>() where  T:SkillComponent
        {
            T temp = default(T);
            foreach (var t in Components)
            {
                var found = t as T;
                if (found != null)
                {
                    return found;
                }
            }

            Debug.LogError(string.Format("can not find componet {0}", typeof(T)));
            return temp;
        }
    }
}
