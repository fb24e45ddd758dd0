/*
 * Runs a closing ring made of four edge objects that squeeze toward a target size. Awake places
 * the edges at half the start width and height and routes every edge's player collision to one
 * handler. Shrinking and player hits are active only after the "born" animation state exits. A
 * normal removal plays "end", turns off the colliders and destroys the object when "dead" exits; a
 * forced removal destroys it at once.
 */
using UnityEngine;

namespace Dradavio
{
    public class DeathRingObj : MonoBehaviour, IUpdate
    {
        [SerializeField] private Animator Ani;
        [SerializeField] private DeathRingEdge UpEdge;
        [SerializeField] private DeathRingEdge DownEdge;
        [SerializeField] private DeathRingEdge LeftEdge;
        [SerializeField] private DeathRingEdge RightEdge;

        private Vector3 verticalMoveSpeed;
        private Vector3 horizontalMoveSpeed;
        private Collider2D[] collider2Ds;

        private GameConfig data;

        private bool m_effecting;

        private void Awake()
        {
            collider2Ds = GetComponentsInChildren<Collider2D>();
            // Every child edge shares one callback, so contact with any side reports the same
            // touch.
            var edges = GetComponentsInChildren<DeathRingEdge>();
            foreach (var edge in edges)
            {
                edge.Action_OnCollisionWithPlayer = OnCollisionWithPlayer;
            }

            data = GameConfig.Instance;
            verticalMoveSpeed = new Vector3(0, data.DeathRingVerticalSpeed, 0);
            horizontalMoveSpeed = new Vector3(data.DeathRingHorizontalSpeed, 0, 0);

            // The edges start symmetric around the centre, e.g. start height 12 puts Up at +6 and
            // Down at -6.
            UpEdge.transform.localPosition = new Vector3(0, data.DeathRingStartHeight / 2, 0);
            DownEdge.transform.localPosition = new Vector3(0, -data.DeathRingStartHeight / 2, 0);
            RightEdge.transform.localPosition = new Vector3(data.DeathRingStartWidth / 2, 0, 0);
            LeftEdge.transform.localPosition = new Vector3(-data.DeathRingStartWidth / 2, 0, 0);

            GameDriver.I.RegUpdate(this, true);
            SingletonObj<EventHub>.I.OnRemoveDeathRing += OnRemoveDeathRing;
            SingletonObj<EventHub>.I.OnForceRemoveDeathRing += OnForceRemoveDeathRing;
            SingletonObj<EventHub>.I.OnGameFreeze += OnGameFreeze;
            AnimatorStateBehaviour.Regist(Ani, AnimatorStateBehaviour.StateType.OnStateExit, OnAniStateExit);
        }

        private void OnGameFreeze(bool freeze)
        {
            // Freezing stops only the animator; OnUpdate is driven by the update manager.
            Ani.speed = freeze ? 0 : 1;
        }

        private float verticalGap
        {
            get { return Mathf.Abs(UpEdge.transform.localPosition.y - DownEdge.transform.localPosition.y); }
        }

        private float horizontalGap
        {
            get { return Mathf.Abs(LeftEdge.transform.localPosition.x - RightEdge.transform.localPosition.x); }
        }

        public void OnUpdate(float deltaTime)
        {
            if (!m_effecting) return;
            // The target shrinks with the player's AlertDown, e.g. end height 10 and AlertDown 0.2
            // give 8.
            float curH = data.DeathRingEndHeight * (1 - Player.GetPlayer().AlertDown);
            float curW = data.DeathRingEndWidth * (1 - Player.GetPlayer().AlertDown);
            // The edges move only while the gap exceeds the target, so the last step can overshoot
            // by up to one frame's movement per edge.
            if (verticalGap > curH)
            {
                // Up moves by minus the speed and Down by plus it, closing the gap when the
                // configured speed is positive.
                UpEdge.Move(verticalMoveSpeed * -1 * deltaTime);
                DownEdge.Move(verticalMoveSpeed * 1 * deltaTime);
            }

            if (horizontalGap > curW)
            {
                LeftEdge.Move(horizontalMoveSpeed * 1 * deltaTime);
                RightEdge.Move(horizontalMoveSpeed * -1 * deltaTime);
            }
        }

        private void OnRemoveDeathRing()
        {
            // Colliders go off at once so the ending animation cannot hit the player; the object
            // is destroyed when "dead" exits.
            Ani.SetTrigger("end");
            m_effecting = false;
            foreach (var col in collider2Ds)
            {
                col.enabled = false;
            }
        }

        private void OnForceRemoveDeathRing()
        {
            m_effecting = false;
            Destroy(gameObject);
        }

        private void OnAniStateExit(AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (stateInfo.IsName("born"))
            {
                // The ring does nothing until its birth animation finishes.
                m_effecting = true;
            }

            if (stateInfo.IsName("dead"))
            {
                Destroy(gameObject);
            }
        }

        private void OnCollisionWithPlayer()
        {
            // Touches during birth or after removal are ignored.
            if (!m_effecting) return;
            SingletonObj<EventHub>.I.NotifyActorTouchNoneActor(Player.GetPlayer(), "deathring");
        }

        private void OnDestroy()
        {
            GameDriver.I.RegUpdate(this, false);
            SingletonObj<EventHub>.I.OnRemoveDeathRing -= OnRemoveDeathRing;
            SingletonObj<EventHub>.I.OnForceRemoveDeathRing -= OnForceRemoveDeathRing;
            SingletonObj<EventHub>.I.OnGameFreeze -= OnGameFreeze;
        }
    }
}
