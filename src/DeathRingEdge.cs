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

        public void Move(Vector3 v3)
        {
            // This goes through the rigidbody so physics contacts register as the edge moves.
            Rigidbody2D.MovePosition(transform.position + v3);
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
