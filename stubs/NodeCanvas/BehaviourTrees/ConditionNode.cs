// Stand-in for NodeCanvas's NodeCanvas.BehaviourTrees.ConditionNode: Success when its ConditionTask's check passes,
// Failure otherwise, checked each time the node executes.
using NodeCanvas.Framework;

namespace NodeCanvas.BehaviourTrees
{
	public class ConditionNode : BTNode
	{
		public ConditionTask condition;

		public ConditionNode(ConditionTask _condition)
		{
			condition = _condition;
		}

		protected override Status OnExecute()
		{
			if (condition == null)
			{
				return Status.Failure;
			}
			return condition.Check() ? Status.Success : Status.Failure;
		}

		internal override void Bind(BehaviourTreeOwner _owner, ITaskSystem _ownerSystem, IBlackboard _blackboard)
		{
			if (condition != null)
			{
				condition.Bind(_owner, _ownerSystem, _blackboard);
			}
		}

		protected override void CloneParts()
		{
			if (condition != null)
			{
				condition = (ConditionTask)condition.Clone();
			}
		}
	}
}
