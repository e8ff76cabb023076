// Stand-in for NodeCanvas's NodeCanvas.BehaviourTrees.ActionNode: runs an ActionTask. Running while the action runs,
// then Success or Failure as the action ended, kept until the node is reset.
using NodeCanvas.Framework;

namespace NodeCanvas.BehaviourTrees
{
	public class ActionNode : BTNode
	{
		public ActionTask action;

		public ActionNode(ActionTask _action)
		{
			action = _action;
		}

		protected override Status OnExecute()
		{
			if (action == null)
			{
				return Status.Failure;
			}
			if (status == Status.Resting || status == Status.Running)
			{
				return action.Tick();
			}
			return status;
		}

		protected override void OnReset()
		{
			if (action != null)
			{
				action.Reset();
			}
		}

		internal override void Bind(BehaviourTreeOwner _owner, ITaskSystem _ownerSystem, IBlackboard _blackboard)
		{
			if (action != null)
			{
				action.Bind(_owner, _ownerSystem, _blackboard);
			}
		}

		protected override void CloneParts()
		{
			if (action != null)
			{
				action = (ActionTask)action.Clone();
				action.ClearStatus();
			}
		}
	}
}
