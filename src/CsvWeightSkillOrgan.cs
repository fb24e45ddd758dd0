/*
 * Plain CSV row describing a weighted skill organ with difficulty, wave and unlock requirements.
 */
namespace Dradavio
{
    public class CsvWeightSkillOrgan : CsvBase
    {
        public int id;
        public string name;
        public int organ_type;
        public SkillBigNodeType big_node_type;
        public int weight;
		public Difficulty min_difficulty;
		public int min_wave;
		public bool need_unlock;
    }
}
