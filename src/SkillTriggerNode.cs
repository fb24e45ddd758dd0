/*
 * Trigger nodes add a damage-effect scale, drawn after the base setup from the same seeded
 * generator. They also list their live child effects of a chosen interface and announce each
 * activation through the event hub.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Dradavio
{
    public abstract class SkillTriggerNode : SkillNode
    {
        protected override void SetCsvData_Internal(CsvSkillNode csv, Swift.SRandom srand)
        {
            base.SetCsvData_Internal(csv, srand);
            damageEffectcale = csv.GetDamageEffectScale(this, srand);
        }
        protected IEnumerable<T> GetEffectChildNodes<T>() where T : IEffectBase
        {
            foreach (var child in ChildNodes)
            {
                // Disposed children are skipped before the type filter.
                if (child.Disposeed)
                {
                    continue;
                }
                if (child is T effectNode)
                {
                    yield return effectNode;
                }
            }
        }

        protected virtual void TriggerActivate()
        {
            SingletonObj<EventHub>.I.NotifyOnSkillNodeActivate(this);
        }
    }
}
