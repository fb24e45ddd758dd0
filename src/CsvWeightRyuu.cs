/*
 * Weighted ryuu row limited to the characters listed in its '&'-separated character field. For any
 * other character, Weight returns 0 instead of the row's weight.
 */
using Swift;

namespace Dradavio
{
    public class CsvWeightRyuu : CsvBase
    {
        public int id;
        public int weight;

        public string name;

        public string character;

        private int[] characters;
        public int[] Characters
        {
            get
            {
                if (characters == null)
                {
                    characters = character.SplitToIntArray('&');
                }
                return characters;
            }
        }

        public int Weight(Player p)
        {
            if (Characters.Contains(p.CharacterID) == false)
            {
                return 0;
            }
            return weight;
        }
    }
}
