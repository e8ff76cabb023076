// Stand-in for NodeCanvas's NodeCanvas.BehaviourTrees.Selector (dynamic off): runs its children in order; succeeds at
// the first child that succeeds, fails when they all fail.
using NodeCanvas.Framework;

namespace NodeCanvas.BehaviourTrees
{
	public class Selector : BTComposite
	{
		public Selector(params BTNode[] _children) : base(_children)
		{
		}

		protected override Status OnExecute()
		{
			return RunChildren(Status.Success);
		}
	}
}
