// Stand-in for NodeCanvas's NodeCanvas.BehaviourTrees.Sequencer (dynamic off): runs its children in order; fails at the
// first child that fails, succeeds when they all succeed.
using NodeCanvas.Framework;

namespace NodeCanvas.BehaviourTrees
{
	public class Sequencer : BTComposite
	{
		public Sequencer(params BTNode[] _children) : base(_children)
		{
		}

		protected override Status OnExecute()
		{
			return RunChildren(Status.Failure);
		}
	}
}
