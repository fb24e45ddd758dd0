/*
 * Drives one character card in a horizontally scrolling character picker. SetCharacter loads the
 * card's animator controller and sprite from the character's resource name, then SetUnlocked picks
 * the locked or unlocked look. An unlocked card gets an extra UI prefab whose child animators stay
 * frozen until the card's own Animator enters its "Idle" state. MoveLeftTo and MoveRightTo slide
 * the card with DOTween, and SetAniParams must be called first so they know the view width and the
 * extra gap. Clicks are forwarded to whoever set Action_OnClickUnitBtn.
 */
using DG.Tweening;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Playables;
using UnityEngine.UI;

namespace Dradavio
{
    public class SelCharacterUnit : UIContent
    {
        [SerializeField]
        private CanvasGroup CanvasGroup;
        [SerializeField]
        protected Animator Ani;
        [SerializeField]
        protected GameObject UnlockedObj;
        [SerializeField]
        protected GameObject LockedObj;
        [SerializeField]
        private Image UnLockActorImg;
        [SerializeField]
        private Image LockImg;
        [SerializeField]
        private Button UnitBtn;
        /// <summary>
        /// Loaded in SetCharacter and reused by SetUnlocked as the locked image, so SetCharacter
        /// must run before SetUnlocked.
        /// </summary>
        private Sprite ActorShowSprite;
        protected float nextX;
        /// <summary>
        /// Holds whichever stage of a move is running, and is set back to null when the last stage
        /// completes.
        /// </summary>
        protected Tweener curTween;
        /// <summary>
        /// Set by SetAniParams: viewWidth is the visible width, and headGap is extra distance past
        /// each edge used when a card wraps around.
        /// </summary>
        protected float viewWidth;
        protected float headGap;
        private bool curSelected;
        public System.Action<SelCharacterUnit> Action_OnClickUnitBtn;

        /// <summary>
        /// Default length in seconds of a full move; a wrap-around move uses half of it for each of
        /// its two stages.
        /// </summary>
        public static float ani_duration = 0.3f;

        protected override void Awake()
        {
            base.Awake();
            UnitBtn.AddClickOp(OnClickUnitBtn);
            // Each time Ani enters a state, OnStateEnter decides whether the organ animators run
            // or stay frozen.
            AnimatorStateBehaviour.Regist(Ani, AnimatorStateBehaviour.StateType.OnStateEnter, OnStateEnter);
        }

        public int CID { get; private set; }

        public CsvCharacter CsvCharacter { get; private set; }
        public CsvActor CsvActor { get; private set; }

        /// <summary>
        /// With unlockOverride true the card is shown unlocked whatever CharacterData holds for
        /// this id.
        /// </summary>
        public void SetCharacter(CsvCharacter csv, bool unlockOverride = false)
        {
            this.CsvCharacter = csv;
            CID = csv.id;
            CsvActor = CsvManager.Instance.GetCsvActor(CsvCharacter.actorid);
            Ani.runtimeAnimatorController = AssetManager.LoadCharacterController(csv.res, gameObject);
            ActorShowSprite = AssetManager.LoadCharacterSprite(csv.res, gameObject);
            if (unlockOverride)
            {
                SetUnlocked(true);
            }   
            else
            {
                SetUnlocked(CharacterData.GetData(csv.id).Unlocked);
            }
        }

        /// <summary>
        /// The locked image always takes the character sprite, but the organ prefab is only built
        /// when b is true, and each such call rebuilds it.
        /// </summary>
        public void SetUnlocked(bool b)
        {
            UnlockedObj.SetActive(b);
            LockedObj.SetActive(!b);
            LockImg.sprite = ActorShowSprite;
            if (b)
            {
                SetActorOrgan();
            }
        }

        public void PlayIdle()
        {
            Ani.SetTrigger("idle");
            SetOrganAniState(true);
        }

        protected virtual float duration => ani_duration;

        public void SetAniParams(float width, float g)
        {
            this.viewWidth = width;
            this.headGap = g;
        }

        private void MoveTo(float x, bool left)
        {
            // Killing a tween does not run its onComplete, so the alpha and interactable reset
            // that the first stage of a wrap would have done is done here instead.
            if (curTween != null)
            {
                curTween.Kill();
                CanvasGroup.alpha = 1;
                CanvasGroup.interactable = true;
            }
            // A wrap happens when the target lies behind the direction of travel. Example with
            // viewWidth 1000, headGap 50 and duration 0.3: moving left from x -400 to 300, the
            // card hides and slides to 550 in 0.15 s, then shows again and slides to 300 in 0.15
            // s.
            if ((left && transform.localPosition.x < x) || (!left && transform.localPosition.x > x))
            {
                CanvasGroup.alpha = 0;
                CanvasGroup.interactable = false;
                // A tween already running was killed above, so only one tween acts on the
                // transform if calls overlap.
                curTween = transform.DOLocalMoveX(left ? viewWidth / 2 + headGap : -viewWidth / 2 - headGap, duration / 2)
                    .SetEase(Ease.OutCirc);
                curTween.onComplete += () =>
                {
                    CanvasGroup.alpha = 1;
                    CanvasGroup.interactable = true;
                    curTween = transform.DOLocalMoveX(x, duration / 2).SetEase(Ease.OutCirc);
                    curTween.onComplete += () => { curTween = null; };
                };
            }
            else
            {
                // When the target lies ahead, one plain tween over the full duration is enough.
                curTween = transform.DOLocalMoveX(x, duration);
                curTween.onComplete += () => { curTween = null; };
            }

            // Records the target right away, before any tween has reached it.
            nextX = x;
        }

        public void MoveLeftTo(float x)
        {
            MoveTo(x, true);
        }

        public void MoveRightTo(float x)
        {
            MoveTo(x, false);
        }

        public void SetPosition(float x)
        {
            transform.localPosition = new Vector3(x, 0);
        }

        /// <summary>
        /// Only a card that was selected plays "unselected", so deselecting a card that was never
        /// selected does nothing. The opposite trigger is reset so a trigger still pending cannot
        /// fire after the new one.
        /// </summary>
        public void SetSelected(bool b)
        {
            if (b)
            {
                Ani.SetTrigger("selected");
                Ani.ResetTrigger("unselected");
            }
            else if (curSelected && !b)
            {
                Ani.SetTrigger("unselected");
                Ani.ResetTrigger("selected");
            }

            curSelected = b;
        }

        private void OnStateEnter(AnimatorStateInfo state, int layer)
        {
            // The organ animators run only while Ani is in the "Idle" state; in any other state
            // they are held on the first frame of "idle".
            SetOrganAniState(state.IsName("Idle"));
        }

        private void OnClickUnitBtn()
        {
            Action_OnClickUnitBtn?.Invoke(this);
        }

        private GameObject OrganObj;

        /// <summary>
        /// Starts empty so SetOrganAniState does nothing before any organ prefab is loaded.
        /// </summary>
        private Animator[] OrganAnimators = new Animator[0];

        private void SetActorOrgan()
        {
            // The prefab from an earlier call is destroyed first, so only one organ object is
            // parented under UnLockActorImg.
            if (OrganObj != null) { Destroy(OrganObj); }
            var res = CsvCharacter.res;
            OrganObj = AssetManager.LoadActorUIShow(res, true, UnLockActorImg.transform);
            // If the prefab is missing the method logs and returns, and the card shows no organ.
            if (OrganObj == null) { Debug.Log($"miss ActorUIShow prefabs res name = {res}, charactter id = {CsvCharacter.id}"); return; }
            OrganObj.transform.localScale = new Vector3(0.666f, 0.666f);
            OrganObj.transform.localPosition = new Vector3(0, -4f);
            OrganAnimators = OrganObj.GetComponentsInChildren<Animator>();
            foreach (var a in OrganAnimators)
            {
                // Speed 0 keeps the organ still until SetOrganAniState is called from PlayIdle or
                // OnStateEnter.
                a.speed = 0;
            }
            var imgs = OrganObj.GetComponentsInChildren<Image>();
            foreach (var img in imgs) 
            {
                // The prefab's images are made to ignore raycasts so they do not catch pointer
                // events.
                img.raycastTarget = false;
            }
        }

        private void SetOrganAniState(bool playIdle)
        {
            foreach (var a in OrganAnimators)
            {
                // Each call restarts "idle" from time 0 on layer 0, and speed 0 then holds it on
                // that first frame.
                a.Play("idle", 0, 0);
                a.speed = playIdle ? 1 : 0;
            }
        }

    }
}
