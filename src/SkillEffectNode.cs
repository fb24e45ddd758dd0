/*
 * Base for skill nodes that produce an effect. It loads duration, damage and crit chance from the
 * CSV row, decides which actors count as enemies and raises the fire event. It also registers
 * position-interval child triggers with GameObjLifeWithPos as they attach and unregisters them as
 * they detach.
 */
namespace Dradavio
{
    public abstract class SkillEffectNode : SkillNode
    {
        public int LimitTriggerTypes;
        private float duration;

        /// <summary>
        /// The value is rescaled for the owning player on every read rather than cached.
        /// </summary>
        public float Duration => duration.GetDurationEffectWithAddScale(this, Player);

        protected override void SetCsvData_Internal(CsvSkillNode csv, Swift.SRandom srand)
        {
            base.SetCsvData_Internal(csv, srand);

            this.duration = csv.GetDuration(this, srand);
            this.Damage = csv.GetDamage(this, srand);
            this.CritProbility = csv.GetCirtProbability(this, srand);
        }

        public void TriggerNode<T>() where T : ITriggerBase
        {
        }

        /// <summary>
        /// Lazily yields children that are not disposed and implement T, like
        /// SkillTriggerNode.GetEffectChildNodes does for effects.
        /// </summary>
        public System.Collections.Generic.IEnumerable<T> GetTrigggerChildNodes<T>() where T : ITriggerBase
        {
            // Evaluation is deferred, so each enumeration re-reads the children and skips any that
            // have been disposed by then.
            foreach (var child in GetChildNode)
            {
                if (child.Disposeed)
                {
                    continue;
                }
                if (child is T triggerNode)
                {
                    yield return triggerNode;
                }
            }
        }

        public virtual bool CanEffectActor(Actor sender, Actor actor)
        {
            // With no sender, hostility is judged from the owning player instead.
            if(sender == null)
                return this.Player.IsEnemy(actor);

            return sender.IsEnemy(actor);
        }
 
        public override void AttachChildNode(SkillNode child)
        {
            base.AttachChildNode(child);

            if (child is IIntervalPosTrigger)
            {
               // This registration is undone in DetachFromChildNode, which unregisters the same
               // parent and child pair.
               GameCore.I.Get<GameObjLifeWithPos>().Register(this, child);
            }
        }

        public override void DetachFromChildNode(SkillNode child)
        {
            base.DetachFromChildNode(child);

            if (child is IIntervalPosTrigger)
            {
                GameCore.I.Get<GameObjLifeWithPos>().UnRegister(this, child);
            }
        }

        protected void ReleaseSkill(Actor sender)
        {
            // Each Effect path calls this before doing its work, so listeners hear of the firing
            // first.
            EventHub.I.NotifyOnActorFireSkill(sender, this);
        }
    }
}
