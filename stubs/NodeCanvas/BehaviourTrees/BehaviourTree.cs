// Stand-in for NodeCanvas's NodeCanvas.BehaviourTrees.BehaviourTree. The real one is a graph asset (a ScriptableObject)
// made in the editor; this one is a ScriptableObject holding a plain tree of nodes put together in code, e.g.
//   new BehaviourTree { root = new Selector(
//       new Sequencer(new ConditionNode(new BTCondition_ContainsKey { m_key = "PointOfInterest" }),
//                     new ActionNode(new BTAction_ActivatePOI())),
//       new ActionNode(new BTAction_Roaming())) }
// and handed to a BehaviourTreeOwner, whose Tick() runs it. Each tick runs the root once; when the root has ended
// (Success or Failure) the next tick resets the whole tree and runs it again from the start (NodeCanvas's "repeat").
// Like the asset, a tree is shared by the owners Instantiate copies; each owner after the first runs its own copy.
using UnityEngine;
using NodeCanvas.Framework;

namespace NodeCanvas.BehaviourTrees
{
	public class BehaviourTree : ScriptableObject, ITaskSystem
	{
		public BTNode root;

		internal BehaviourTreeOwner m_owner;
		private IBlackboard m_blackboard;

		public Component agent
		{
			get { return m_owner; }
		}

		public IBlackboard blackboard
		{
			get { return m_blackboard; }
		}

		// Gives every task its agent and blackboard (and binds their BBParameters) before the first tick.
		internal void Start(BehaviourTreeOwner _owner, IBlackboard _blackboard)
		{
			m_owner = _owner;
			m_blackboard = _blackboard;
			if (root != null)
			{
				root.Bind(_owner, this, _blackboard);
			}
		}

		internal Status Tick()
		{
			if (root == null)
			{
				return Status.Failure;
			}
			if (root.status != Status.Running)
			{
				root.Reset();
			}
			return root.Execute();
		}

		// Interrupts what runs (running actions get OnStop) and leaves the tree resting.
		internal void Stop()
		{
			if (root != null)
			{
				root.Reset();
			}
		}

		// A resting copy with its own nodes and tasks, for an owner other than the one already running this tree.
		internal BehaviourTree Clone()
		{
			BehaviourTree copy = new BehaviourTree();
			copy.root = root != null ? root.Clone() : null;
			return copy;
		}
	}
}
