using System;

using UnityEngine;

namespace Dradavio
{
    public class DeathRingEdge : MonoBehaviour
    {
        [SerializeField] private Rigidbody2D Rigidbody2D;

        /// <summary>
        /// Called on both the first contact and every later contact frame, so the handler sees
        /// continuous contact.
        /// </summary>
        public Action Action_OnCollisionWithPlayer;

        private bool moved;
        private Vector2 target;

        public void Move(Vector3 v3)
        {
            // This goes through the rigidbody so physics contacts register as the edge moves.
            // MovePosition applies at the next physics step, so moves between two steps add up on
            // one target read from the body once per step.
            if (!moved)
                target = Rigidbody2D.position;
            moved = true;
            target += (Vector2)v3;
            Rigidbody2D.MovePosition(target);
        }

        private void FixedUpdate()
        {
            moved = false;
        }

        private void OnCollisionEnter2D(Collision2D collision)
        {
            if (collision.gameObject.GetComponent<PlayerController>() != null)
            {
                Action_OnCollisionWithPlayer?.Invoke();
            }
        }

        private void OnCollisionStay2D(Collision2D collision)
        {
            if (collision.gameObject.GetComponent<PlayerController>() != null)
            {
                Action_OnCollisionWithPlayer?.Invoke();
            }
        }
    }
}
