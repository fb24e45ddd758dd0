/*
 * A toggleable area tagged with a DisconnectType that swaps between a highlighted and a plain
 * visual through a Highlightable listener, created the first time it is needed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    public class DisconnectArea : MonoBehaviour
    {
        [SerializeField] DisconnectType DisconnectType;
        [SerializeField] GameObject HighlightObj;
        [SerializeField] GameObject NotHighlightObj;

        Highlightable Highlightable;


        public DisconnectType Type => DisconnectType;

        void Awake()
        {
            MakeSureHighlight();
        }

        void MakeSureHighlight()
        {
            if (Highlightable != null) return;

            // The listener keeps the two visuals mutually exclusive: true shows HighlightObj and
            // hides NotHighlightObj, and false does the reverse.
            Highlightable = this.AddHighlightListener(b =>
            {
                HighlightObj.SetActive(b);
                NotHighlightObj.SetActive(!b);
            });
        }

        public void SetShow(bool b)
        {
            this.gameObject.SetActive(b);
        }

        public void UpdateHighlight(bool b)
        {
            // Makes sure the listener exists in case UpdateHighlight runs before Awake.
            MakeSureHighlight();
            Highlightable.UpdateHighlight(b);
        }
    }
}
