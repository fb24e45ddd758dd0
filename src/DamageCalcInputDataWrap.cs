/*
 * Pooled input for one damage calculation. The caller fills in attacker, target, base damage, crit
 * chance and skill scales, and the DamageCalcResult that holds the wrap releases it back to the
 * pool.
 */
using Swift;

namespace Dradavio
{
    public class DamageCalcInputDataWrap : IPoolItemWithInitialCapacity
    {

        public int damage;

        public float criteProbility;

        public Actor attacker;

        public Actor target;

        public SkillNode SkillNode;//关联的技能树节点

        public float skillAddScale;

        public float skillEffiencyScale;


        public int summaryID;

        public void OnGet()
        {

        }

        /// <summary>
        /// Clears the actor references, so a pooled instance keeps no link to actors after release.
        /// </summary>
        public void OnRelease()
        {
            damage = 0;
            attacker = null;
            target = null;
            skillAddScale = 0;
            skillEffiencyScale = 0;
            criteProbility = 0;
        }

        public void OnInitialCreate()
        {

        }

        public class Pool : ObjectPool<DamageCalcInputDataWrap>
        {
            protected override bool initialStack => true;
            protected override int initialCapacity => 200;

            protected override DamageCalcInputDataWrap CreateNewOne()
            {
                return new DamageCalcInputDataWrap();
            }
        }

    }
}
