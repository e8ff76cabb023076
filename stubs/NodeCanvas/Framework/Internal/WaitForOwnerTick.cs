// Stand-in for the instruction behind the game's NodeCanvas addition Task.WaitForTick(): a coroutine yielding it
// resumes once the task's BehaviourTreeOwner has been ticked again.
using UnityEngine;
using NodeCanvas.BehaviourTrees;

namespace NodeCanvas.Framework.Internal
{
	internal sealed class WaitForOwnerTick : CustomYieldInstruction
	{
		private readonly BehaviourTreeOwner m_owner;
		private readonly int m_tickCount;

		public WaitForOwnerTick(BehaviourTreeOwner _owner)
		{
			m_owner = _owner;
			m_tickCount = _owner.tickCount;
		}

		public override bool keepWaiting
		{
			get { return m_owner.tickCount == m_tickCount; }
		}
	}
}
