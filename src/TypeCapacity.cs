/*
 * Overrides brain capacity changes. While attached it handles DlgBrainCapacityChange, and both
 * attach and detach request a recheck, so capacity is recomputed with or without it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dradavio
{
    public class TypeCapacity : CharacterSkill
    {
        public TypeCapacity(Actor actor) : base(actor)
        {
            
        }

        public override void OnAttach()
        {
            base.OnAttach();
            
           SingletonObj<EventHub>.I.DlgBrainCapacityChange += BrainCapacityChange; 

           SingletonObj<EventHub>.I.NotifyOnCheckBrainCapacity();
        }

        void BrainCapacityChange(BrainNode brain, ref int changeNum)
        {
            List<int> ids = new List<int>();

            bool contain = false;
            
            // Walks the brain's nodes collecting basic_id values; contain turns true on the first
            // repeated id, and the last callback passes that flag back to the walk.
            brain.ForeachNodeFromParent((s) =>
            {
                var basicID = s.CsvSkillNode.basic_id;

                if (ids.Contains(basicID))
                {
                    contain = true;
                }
                
                ids.Add(basicID);
            }, false, null, () =>
            {
                return contain;
            });

            // When every basic_id is distinct, changeNum is replaced, not added to, by the
            // truncated scaled value; ids 3, 5, 3 leave it untouched.
            if (!contain)
            {
                changeNum = (int)Property_Value_Divide10000;
            }
        }

        public override void OnDetach()
        {
            base.OnDetach();
            
            SingletonObj<EventHub>.I.DlgBrainCapacityChange -= BrainCapacityChange;

            SingletonObj<EventHub>.I.NotifyOnCheckBrainCapacity();
        }
    }
}
