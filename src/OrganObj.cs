/*
 * A visual part attached to an actor's skill node. It mirrors its owner's animation, sets sprite
 * sorting from facing, and, when summoned, follows a target actor. Awake gives it a UID, creates
 * an animation state machine under that UID and listens for die-animation-end events; a matching
 * event or End destroys the object, and OnDestroy undoes both registrations. Init must run before
 * the sorting and sync calls because it sets the owner animator, csv row and renderer layer.
 * Update moves the organ toward its follower and sorts it by height against the player.
 */
using System.Collections.Generic;
using AnimationDradavio;
using SuperTiled2Unity;
using UnityEngine;
using Swift;


namespace Dradavio
{
    public class OrganObj : MonoBehaviour
    {
        public List<string> AniNames = new List<string>();
        private Animator Animator;

        private Animator OwnerAnimator;


        private SpriteRenderer render;
        protected CsvSkillNodeEffect CsvOrgan;
        public string UID;
        public SkillNode SkillNode;
        private GameObject ShadowObj;
        public bool IsSummonOrgan;
        private Actor Owner;

        private Vector3 parentOrlPos;
        private bool flipx;

        /// <summary>
        /// Follow band. Beyond 1.5 units the organ moves at the follower's speed; within 1.0 it
        /// stops. In between it keeps its current speed, which avoids starting and stopping every
        /// frame at a single threshold.
        /// </summary>
        private const float MinRange = 1.0f;
        private const float MaxRange = 1.5f;

        private float SpeedAdd = 0.4f;
        private float SpeedReduce = 0.5f;
        private float CurSpeed;

        private ActorObj Follower;


        private enum SummonMoveState
        {
            Stop,
            Move,
        }

        private SummonMoveState SummonState;

        private void Awake()
        {
            UID = FC.CreateUID();
            Animator = GetComponentInChildren<Animator>();
            render = GetComponentInChildren<SpriteRenderer>();

            AnimationStatesManager.Ins.CreatMachine<AnimatorMachine>(UID, gameObject);
            SingletonObj<EventHub>.I.OnDieAnimationEnd += OnDieAnimationEnd;
            // The shadow child is optional; without one, Init skips it.
            ShadowObj = transform.Find("shadow")?.gameObject;
        }

        /// <summary>
        /// The event is broadcast, so only the organ whose UID matches removes itself, and removal
        /// is announced before the object is destroyed.
        /// </summary>
        private void OnDieAnimationEnd(string uid)
        {
            if (uid != UID) return;
            SingletonObj<EventHub>.I.NotifyOnRenoveOrganObj(this);
            Destroy(this.gameObject);
        }

        /// <summary>
        /// Summon organs are detected by node type. The parent's local position is saved so End can
        /// restore it. Non-summon organs with a nonzero csv offset move their parent, and the
        /// shadow is shown only for summon organs.
        /// </summary>
        public void Init(Animator ownerAnimator, Actor actor, SkillNode skillNode, CsvSkillNodeEffect csv)
        {
            IsSummonOrgan = skillNode is SummonEffectNode;
            Owner = actor;
            OwnerAnimator = ownerAnimator;
            SkillNode = skillNode;
            parentOrlPos = transform.parent.localPosition;

            if (!IsSummonOrgan && csv.OffSet != Vector2.zero)
            {
                transform.parent.localPosition = csv.OffSet;
            }

            render.sortingLayerName = "actor";
            CsvOrgan = csv;

            if (ShadowObj != null)
            {
                ShadowObj.SetActive(IsSummonOrgan);
            }
        }

        public void AdjustLayer(bool useBackDir)
        {
            if (useBackDir)
            {
                // Sorting orders are the csv layer plus 5020; for example, a layer_back of 3 gives
                // 5023.
                render.sortingOrder = CsvOrgan.layer_back + 5000 + 20;
            }
            else
            {
                render.sortingOrder = CsvOrgan.layer_front + 5000 + 20;
            }
        }

        public void AdjustLayer(string dir)
        {
            // Front facing uses the back layer value, left and right use layer_left, and any other
            // direction uses layer_front.
            if (dir == AnimationDirection.Front)
            {
                render.sortingOrder = CsvOrgan.layer_back + 5000 + 20;
            }
            else if (dir == AnimationDirection.Left || dir == AnimationDirection.Right)
            {
                render.sortingOrder = CsvOrgan.layer_left + 5000 + 20;
            }
            else
            {
                render.sortingOrder = CsvOrgan.layer_front + 5000 + 20;
            }
        }

        /// <summary>
        /// Does nothing while the owner animator is inactive. An empty name means the owner's
        /// current clip. A move clip this organ lacks, such as "move_left", falls back to plain
        /// "move". Die goes through the state machine with the IgnoreFreeze flag instead of a
        /// direct Play, and it is checked on aniName, not tar.
        /// </summary>
        public void SyncAni(string aniName, bool _flipX, Vector3 axis, Vector3 centerPos)
        {
            if (!OwnerAnimator.isActiveAndEnabled) return;
            string tar = string.IsNullOrEmpty(aniName) ? OwnerAnimator.GetCurAniName() : aniName;

            if (string.IsNullOrEmpty(tar))
            {
                UnityEngine.Debug.Log(string.Format("can not find animation organ = {0}", CsvOrgan.id));
                return;
            }

            if (!AniNames.Contains(tar) && tar.Contains("move"))
            {
                tar = "move";
            }

            if (aniName == AnimationStateName.Die)
            {
                AnimationStatesManager.Ins.SetMachineState(UID, aniName, new Dictionary<string, object>()
                {
                    { AnimationStateAddFlag.IgnoreFreeze, "" }
                });
            }
            else
            {
                Animator.Play(tar);
            }

            Flipx(_flipX, axis, centerPos);
        }

        /// <summary>
        /// Rotates 180 degrees about axis through centerPos only when the flip state changes, so
        /// two flips return to the original pose. Summon organs never flip.
        /// </summary>
        private void Flipx(bool value, Vector3 axis, Vector3 centerPos)
        {
            if (value == flipx || IsSummonOrgan) return;
            flipx = value;
            transform.RotateAround(centerPos, axis, 180);
        }

        public void SetAniTrigger(string aniName)
        {
            Animator.SetTrigger(aniName);
        }

        public void Freeze(bool freeze)
        {
            Animator.speed = freeze ? 0 : 1;
        }

        public void End()
        {
            // The parent's saved local position is restored because Init may have shifted it by
            // the csv offset.
            transform.parent.localPosition = parentOrlPos;
            Destroy(this.gameObject);
        }

        private void OnDestroy()
        {
            SingletonObj<EventHub>.I.OnDieAnimationEnd -= OnDieAnimationEnd;
            AnimationStatesManager.Ins.RemoveMachie(UID);
        }

        public void SetFollower(ActorObj trans)
        {
            Follower = trans;
        }

        /// <summary>
        /// Follows only when a follower is set. Speed is reassigned only outside the follow band,
        /// and the organ moves along the 2D direction to the follower.
        /// </summary>
        private void Update()
        {
            if (Follower == null) return;
            var dis = Vector3.Distance(transform.position, Follower.transform.position);
            if (dis > MaxRange)
            {
                CurSpeed = Follower.MoveSpeed;
            }
            else if (dis <= MinRange)
            {
                CurSpeed = 0;
                SummonState = SummonMoveState.Stop;
            }

            Vector2 targetDir = Follower.transform.position - transform.position;
            transform.position = transform.position + (Vector3)targetDir.normalized * CurSpeed * Time.deltaTime;


            // 排序规则
            Player player = Player.GetPlayer();
            // No player counts as above. For example, an organ at y 2 with the player at y 1 gives
            // difY 1 and order 4900. An organ at y 0.5 gives difY -0.5 and order 5150, so it draws
            // in front.
            bool playerLow = player == null || transform.position.y > player.Pos.y;
            float difY = player == null ? 0 : transform.position.y - player.Pos.y;

            if (playerLow)
            {
                render.sortingOrder = (int)(5000f - difY * 100f);
            }
            else
            {
                render.sortingOrder = (int)(5100f - difY * 100f);
            }
        }

        public void SetPos(Vector3 pos)
        {
            transform.position = pos;
        }
    }
}
