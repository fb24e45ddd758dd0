/*
 * Effect row for a skill node; its Init turns the offset text into a Vector2.
 */
using Swift;
using UnityEngine;

namespace Dradavio
{
    public class CsvSkillNodeEffect : CsvBase
    {
        public int id;
        public string prefabs_name;
        public string player_part_name;
        public int layer_front;
        public int layer_back;
        public int layer_left;

        public string offset;
        public Vector2 OffSet;

        public string icon;
        const float offset_scale = 10000f;

        public string trigger_sound;
        public string spicial_sound;

        public override void Init()
        {
            base.Init();
            if (string.IsNullOrEmpty(offset))
            {
                OffSet = Vector2.zero;
                return;
            }
            // offset is "x&y" in units of 1/10000, so "2500&-5000" becomes (0.25, -0.5). An empty
            // offset yields zero.
            var s = offset.SplitToIntArray('&');
            this.OffSet = new Vector2(s[0] / offset_scale, s[1] / offset_scale);
        }
    }
}
