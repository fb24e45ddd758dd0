// Stand-in for Unity's SpriteAtlas (UnityEngine.U2D). Holds only what src/ calls (through the project's asset
// code). A blank atlas stands for one that packs every sprite asked of it: GetSprite gives a blank sprite of that
// name, the same one each time.
using System.Collections.Generic;

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        private readonly Dictionary<string, Sprite> m_Sprites = new Dictionary<string, Sprite>();

        public Sprite GetSprite(string name)
        {
            if (name == null)
            {
                return null;
            }
            Sprite sprite;
            if (!m_Sprites.TryGetValue(name, out sprite) || sprite == null)
            {
                sprite = new Sprite();
                sprite.name = name;
                m_Sprites[name] = sprite;
            }
            return sprite;
        }
    }
}
