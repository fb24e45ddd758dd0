/*
 * Holds the image and layer text for a buff icon and exposes the ActorBuff it represents through a
 * read-only Buff property. Awake and OnDestroy only defer to the base class.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    public class BuffIcon : UIContent
    {
        [SerializeField] private Image IconImg;
        [SerializeField] private Text LayerText;
        protected override void Awake()
        {
            base.Awake();
        }

        public ActorBuff Buff { get; private set; }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
