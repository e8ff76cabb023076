// Stand-in for NodeCanvas's NodeCanvas.BehaviourTrees.BTNode: a node of a behaviour tree built in code. Execute runs it
// for one tick and returns its status; Reset puts it (and its children) back to resting, interrupting running actions.
using NodeCanvas.Framework;

namespace NodeCanvas.BehaviourTrees
{
	public abstract class BTNode
	{
		private Status m_status = Status.Resting;

		public Status status
		{
			get { return m_status; }
		}

		public Status Execute()
		{
			m_status = OnExecute();
			return m_status;
		}

		public void Reset()
		{
			if (m_status == Status.Resting)
			{
				return;
			}
			m_status = Status.Resting;
			OnReset();
		}

		protected abstract Status OnExecute();

		protected virtual void OnReset()
		{
		}

		internal abstract void Bind(BehaviourTreeOwner _owner, ITaskSystem _ownerSystem, IBlackboard _blackboard);

		// A resting copy for another owner, with copies of its tasks and children.
		internal BTNode Clone()
		{
			BTNode copy = (BTNode)MemberwiseClone();
			copy.m_status = Status.Resting;
			copy.CloneParts();
			return copy;
		}

		protected abstract void CloneParts();
	}
}
