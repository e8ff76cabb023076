// Stand-in for UnityEngine.StateMachineBehaviour: a script attached to animator controller states; each Animator gets
// its own copies and calls OnStateEnter when a layer enters the state, OnStateUpdate on each later update while it
// stays, and OnStateExit when it leaves.
namespace UnityEngine
{
	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator _animator, AnimatorStateInfo _stateInfo, int _layerIndex)
		{
		}

		public virtual void OnStateUpdate(Animator _animator, AnimatorStateInfo _stateInfo, int _layerIndex)
		{
		}

		public virtual void OnStateExit(Animator _animator, AnimatorStateInfo _stateInfo, int _layerIndex)
		{
		}
	}
}
