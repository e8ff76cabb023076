// Stand-in for NodeCanvas's NodeCanvas.BehaviourTrees.BTComposite: a node running its children in order. As NodeCanvas's
// Sequencer and Selector with dynamic off (their default), it resumes at the child that was running, without
// re-checking the children before it, until it is reset.
using System.Collections.Generic;
using NodeCanvas.Framework;

namespace NodeCanvas.BehaviourTrees
{
	public abstract class BTComposite : BTNode
	{
		public List<BTNode> children;

		protected int m_runningIndex;

		protected BTComposite(params BTNode[] _children)
		{
			children = new List<BTNode>(_children);
		}

		// Runs the children from the running one on: Running stops there; `_stopOn` ends the composite with that status;
		// otherwise the next child runs. When every child is done, the composite ends with the other status.
		protected Status RunChildren(Status _stopOn)
		{
			for (int i = m_runningIndex; i < children.Count; i++)
			{
				Status childStatus = children[i].Execute();
				if (childStatus == Status.Running)
				{
					m_runningIndex = i;
					return Status.Running;
				}
				if (childStatus == _stopOn)
				{
					return _stopOn;
				}
			}
			return _stopOn == Status.Failure ? Status.Success : Status.Failure;
		}

		protected override void OnReset()
		{
			m_runningIndex = 0;
			for (int i = 0; i < children.Count; i++)
			{
				children[i].Reset();
			}
		}

		internal override void Bind(BehaviourTreeOwner _owner, ITaskSystem _ownerSystem, IBlackboard _blackboard)
		{
			for (int i = 0; i < children.Count; i++)
			{
				children[i].Bind(_owner, _ownerSystem, _blackboard);
			}
		}

		protected override void CloneParts()
		{
			m_runningIndex = 0;
			List<BTNode> copies = new List<BTNode>(children.Count);
			for (int i = 0; i < children.Count; i++)
			{
				copies.Add(children[i].Clone());
			}
			children = copies;
		}
	}
}
