/*
 * Holds the actor this HUD belongs to and shows that actor's CSV name in the text label when Init
 * is called.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace Dradavio
{
    public class ActorHud : MonoBehaviour
    {
        [SerializeField]
        SpriteRenderer HPBar;
        [SerializeField]
        TextMeshPro NameText;

        public Actor Actor { get; private set; }

        public void Init(Actor actor)
        {
            Actor = actor;
            NameText.text = actor.Csv.name;
        }

        private void OnDestroy()
        {
        }
    }
}
