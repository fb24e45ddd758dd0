// Stand-in for TextMesh Pro (TMPro). Holds only what src/ calls: the text value is kept, nothing is drawn.
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        public virtual string text { get; set; }
    }

    public class TextMeshPro : TMP_Text
    {
    }
}
