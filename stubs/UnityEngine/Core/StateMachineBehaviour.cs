// Stand-in for UnityEngine (Unity engine): StateMachineBehaviour. Holds only what src/ calls.
// The Animator stand-in makes one instance per Animator for each behaviour type its controller
// names, and calls these when its states are entered, updated and left.
namespace UnityEngine
{
    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }
}
