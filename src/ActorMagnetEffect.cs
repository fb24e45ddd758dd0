/*
 * Moves this object toward a follower actor at a fixed speed once started, and stops when it comes
 * within 0.5 units. SetMagnet stores both actors, clears MoveDone and registers for updates
 * through UIExt. StartMove arms the movement, and OnRelease unregisters. MoveStart and MoveDone
 * together gate OnUpdate, so after arrival the object stays where it is until SetMagnet and
 * StartMove run again.
 */
using DG.Tweening;
using UnityEngine;

namespace Dradavio
{
    public class ActorMagnetEffect : MonoBehaviour,IUpdate
    {
        public ActorObj Follower
        {
            get { return follower; }
        }
        public ActorObj Flyer
        {
            get { return flyer; }
        }

        private ActorObj follower;
        private ActorObj flyer;
        public float Range;

        private bool MoveStart;

        private bool MoveDone;
        public void OnGet()
        {
             UIExt.RegUpdate(this);
        }

        public void SetMagnet(ActorObj _flyActor, ActorObj _follower)
        {
            follower = _follower;
            MoveDone = false;
            flyer = _flyActor;
            OnGet();
        }

        public void StartMove()
        {
            // Repeated calls while already moving are ignored.
            if (MoveStart)
                return;
            MoveStart = true;
        }

        private const float speed = 20;
        public void OnUpdate(float deltaTime)
        {
            if (!MoveStart || Follower==null||MoveDone)
                return;
            if (Vector3.Distance(transform.position, Follower.transform.position) <= 0.5)
            {
                MoveStart = false;
                MoveDone = true;

            }
            else
            {
                Vector3 vector3 = Follower.transform.position - transform.position;
                // Normalizing the offset makes each step deltaTime times speed whatever the
                // distance, so a 0.02 s frame moves 0.4 units.
                transform.position += vector3.normalized *deltaTime * speed;
            }
           

        }

        public void OnRelease()
        {
            UIExt.RegUpdate(this, false);
        }
    }
    
   
}
