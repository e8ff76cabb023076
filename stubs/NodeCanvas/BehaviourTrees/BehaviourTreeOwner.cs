// Stand-in for NodeCanvas's NodeCanvas.BehaviourTrees.BehaviourTreeOwner: the component that runs a BehaviourTree for
// its GameObject. In the game the trees are ticked by hand (NPC_PerfManager spreads the rabbids' trees over frames), so
// the tree runs only when Tick() is called:
//   owner.graph = tree;        // optional: owner.blackboard = bb (else the Blackboard on the same GameObject)
//   owner.Tick();              // one tick: starts the tree the first time, then runs the root once
// The tree starts on the first Tick after the owner is enabled: its tasks get the owner as agent and the blackboard.
// Disabling the owner (or deactivating its GameObject) stops the tree (running actions get OnStop) and its ticks do
// nothing until it is enabled again. A tree already run by another owner is copied for this one.
// Tick returns the root's status (Running, Success, Failure; Resting when it did not run).
using UnityEngine;
using NodeCanvas.Framework;

namespace NodeCanvas.BehaviourTrees
{
	public class BehaviourTreeOwner : MonoBehaviour
	{
		public BehaviourTree graph;
		public Blackboard blackboard;

		private BehaviourTree m_runningGraph;
		private int m_tickCount;
		private float m_lastTickTime;
		private float m_tickDeltaTime;

		// Ticks so far; WaitForTick waits for it to change.
		internal int tickCount
		{
			get { return m_tickCount; }
		}

		// Time between the last two ticks (the frame's delta time on the first tick after the tree started).
		internal float tickDeltaTime
		{
			get { return m_tickDeltaTime; }
		}

		public Status Tick()
		{
			if (graph != m_runningGraph)
			{
				StopTree();
			}
			if (graph == null)
			{
				return Status.Failure;
			}
			if (!isActiveAndEnabled)
			{
				// A disabled owner's tree is stopped and stays so until the owner is enabled again.
				return Status.Resting;
			}
			if (m_runningGraph == null)
			{
				if (blackboard == null)
				{
					blackboard = GetComponent<Blackboard>();
				}
				if (graph.m_owner != null && graph.m_owner != this)
				{
					graph = graph.Clone();
				}
				graph.Start(this, blackboard);
				m_runningGraph = graph;
				m_tickDeltaTime = Time.deltaTime;
			}
			else
			{
				m_tickDeltaTime = Time.time - m_lastTickTime;
			}
			m_lastTickTime = Time.time;
			m_tickCount++;
			return graph.Tick();
		}

		private void OnDisable()
		{
			StopTree();
		}

		private void StopTree()
		{
			if (m_runningGraph != null)
			{
				BehaviourTree stopped = m_runningGraph;
				m_runningGraph = null;
				stopped.Stop();
			}
		}
	}
}
