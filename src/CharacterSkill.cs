/*
 * Base for data-driven skills: SetCsvCharacterTalent loads a row and derives its scaled value,
 * then OnAttach hooks hub events and applies SetAttribute to the owner. Actors whose Summoner is
 * the owner get SetAttribute when created and UnSetAttribute when removed, so subclasses override
 * the two hooks with matching opposite changes. OnDetach unhooks and undoes the owner's change.
 */
namespace Dradavio
{
    /// <summary>
    /// 天赋技能，都继承自 MapActorSkill
    /// </summary>
    public class CharacterSkill : MapActorSkill
    {
        public CsvCharacterSkill CsvCharacterTalent;
        public int Property_Value;
        /// <summary>
        /// Value 2500 gives 0.25; the float divisor keeps the fraction instead of integer division.
        /// </summary>
        public float Property_Value_Divide10000;

        public CharacterSkill(Actor actor) : base(actor)
        {
        }

        public virtual void SetCsvCharacterTalent(CsvCharacterSkill csv)
        {
            CsvCharacterTalent = csv;
            Property_Value = csv.value;
            Property_Value_Divide10000 = Property_Value / 10000f;
        }

        protected virtual void AddSkillNodeEffect(SkillNode node)
        {

        }

        public override void OnAttach()
        {
            base.OnAttach();
            SingletonObj<EventHub>.I.OnSkillNodeEffect += OnSkillNodeEffect;
            SingletonObj<EventHub>.I.AfterCreateActor += AfterCreateActor;
            SingletonObj<EventHub>.I.OnRemoveActor += OnRemoveActor;
            // Without a prior SetCsvCharacterTalent call the owner gets no SetAttribute, and the
            // summon handlers skip too.
            if (CsvCharacterTalent != null)
                SetAttribute(Owner);
        }

        private void OnRemoveActor(Actor target, string reason)
        {
            // Skips the owner itself and actors summoned by anyone else.
            if(CsvCharacterTalent == null || target == Owner || target.Summoner !=Owner)
            {
                return;
            }
            UnSetAttribute(target);
        }

        private void AfterCreateActor(Actor target)
        {
            if(target == Owner)
            {
                // Only logs; the guard below still keeps the owner from a second SetAttribute.
                UnityEngine.Debug.Log("error add player ");
            }
            if (CsvCharacterTalent == null || target == Owner || target.Summoner != Owner)
            {
                return;
            }
            SetAttribute(target);
        }

        protected virtual void SetAttribute(Actor target)
        {

        }

        protected virtual void UnSetAttribute(Actor target)
        {

        }


        private void OnSkillNodeEffect(SkillNode node)
        {
            // Brain nodes never reach AddSkillNodeEffect.
            if (node is BrainNode)
                return;
            AddSkillNodeEffect(node);
        }

        public override void OnDetach()
        {
            base.OnDetach();
            SingletonObj<EventHub>.I.OnSkillNodeEffect -= OnSkillNodeEffect;
            SingletonObj<EventHub>.I.AfterCreateActor -= AfterCreateActor;
            SingletonObj<EventHub>.I.OnRemoveActor -= OnRemoveActor;
            if (CsvCharacterTalent != null)
                UnSetAttribute(Owner);
        }
    }    
}
