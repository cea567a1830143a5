// Stand-in for Unity's UnityEngine.StateMachineBehaviour: state callbacks, never raised as nothing animates.
namespace UnityEngine
{
    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }
}
