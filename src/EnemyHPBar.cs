/*
 * Floating health bar that follows one actor. Init binds it to an actor object, sizes the frame by
 * actor size, sets the fill and position, and shows it. HP events from the shared hub refresh the
 * fill only for the bound actor. Each frame the bar moves to the actor's upper effect point. When
 * the actor object is gone, inactive, or now holds a different actor, the bar hides itself and
 * sets Hide so the owning pool can reuse it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Dradavio
{
    public class EnemyHPBar : UIContent
    {
        [SerializeField] private Image Bar;
        [SerializeField] private RectTransform FrameBar;
        private ActorObj ActorObj;
        /// <summary>
        /// Actor captured at Init and compared each frame with ActorObj.Actor to detect the object
        /// being reused for another actor.
        /// </summary>
        private Actor Actor;

        public bool Hide;
        protected override void Awake()
        {
            base.Awake();
            SingletonObj<EventHub>.I.OnActorLoseHP += OnActorLoseHP;
            SingletonObj<EventHub>.I.OnActorAddHP += OnActorAddHP;
            SingletonObj<EventHub>.I.OnActorAddMaxHP += OnActorAddMaxHP;
        }
        
        private void OnActorAddMaxHP(Actor actor, int arg2)
        {
            if (Actor != actor) return;
            RefreshHP();
        }

        private void OnActorAddHP(Actor actor, int arg2)
        {
            if (Actor != actor) return;
            RefreshHP();
        }

        private void OnActorLoseHP(Actor actor, int arg2)
        {
            if (Actor != actor) return;
            RefreshHP();
        }

        public void Init(ActorObj actorObj)
        {
            ActorObj = actorObj;
            Actor = actorObj.Actor;
            // Width is 40, 50 or 60 for small, medium or big actors; any other size keeps the
            // width from earlier use.
            if(actorObj.Actor.Csv.size == ActorSize.Small) FrameBar.sizeDelta = new Vector2(40, 6);
            else if(actorObj.Actor.Csv.size == ActorSize.Medium) FrameBar.sizeDelta = new Vector2(50, 6);
            else if(actorObj.Actor.Csv.size == ActorSize.Big) FrameBar.sizeDelta = new Vector2(60, 6);
            RefreshHP();
            var pos2 = (Vector2)ActorObj.ActorEffectUpTrans.position;
            transform.position = pos2;
            End(false);
        }
        
        void RefreshHP()
        {
            // The fill is read through ActorObj rather than the cached Actor.
            Bar.fillAmount = ActorObj.Actor.GetHPScale;
        }

        protected override void Update()
        {
            // Checked before base.Update, so a stale bar hides without running the base update
            // that frame.
            if (ActorObj == null || !ActorObj.active || ActorObj.Actor != Actor)
            {
                End(true);
                return;
            }
            base.Update();
            var pos2 = (Vector2)ActorObj.ActorEffectUpTrans.position;
            transform.position = pos2;
        }

        /// <summary>
        /// Passing true hides the bar and marks it free; passing false shows it and marks it in
        /// use.
        /// </summary>
        public void End(bool end)
        {
            Hide = end;
            gameObject.SetActive(!end);
        }
                
        protected override void OnDestroy()
        {
            base.OnDestroy();
            SingletonObj<EventHub>.I.OnActorLoseHP -= OnActorLoseHP;
            SingletonObj<EventHub>.I.OnActorAddHP -= OnActorAddHP;
            SingletonObj<EventHub>.I.OnActorAddMaxHP -= OnActorAddMaxHP;
        }
    }
}
