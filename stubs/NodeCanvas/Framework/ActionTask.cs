// Stand-in for NodeCanvas's NodeCanvas.Framework.ActionTask: an action run by an ActionNode. OnExecute runs on the tick
// that starts it, OnUpdate on each later tick while it runs; EndAction ends it (calling OnStop at once), from a tick or
// from a callback or coroutine in between, and the node reports the result on its next tick.
using UnityEngine;

namespace NodeCanvas.Framework
{
	public abstract class ActionTask : Task
	{
		private Status m_status = Status.Resting;
		private float m_startTime;

		public bool isRunning
		{
			get { return m_status == Status.Running; }
		}

		// Time since the action started, while it runs.
		public float elapsedTime
		{
			get { return isRunning ? Time.time - m_startTime : 0f; }
		}

		protected virtual void OnExecute()
		{
		}

		protected virtual void OnUpdate()
		{
		}

		// Called when the action ends, by EndAction or by being interrupted (its tree stopped or reset).
		protected virtual void OnStop()
		{
		}

		public void EndAction()
		{
			EndAction(true);
		}

		public void EndAction(bool _success)
		{
			if (m_status != Status.Running)
			{
				return;
			}
			m_status = _success ? Status.Success : Status.Failure;
			OnStop();
		}

		internal Status status
		{
			get { return m_status; }
		}

		// The ActionNode's tick: starts the action when resting, updates it while it runs.
		internal Status Tick()
		{
			if (m_status == Status.Resting)
			{
				m_status = Status.Running;
				m_startTime = Time.time;
				OnExecute();
			}
			else if (m_status == Status.Running)
			{
				OnUpdate();
			}
			return m_status;
		}

		// Back to resting, interrupting the action if it runs.
		internal void Reset()
		{
			if (m_status == Status.Running)
			{
				m_status = Status.Resting;
				OnStop();
			}
			m_status = Status.Resting;
		}

		// Resting without stopping: for a copy of a task that may be running on another owner.
		internal void ClearStatus()
		{
			m_status = Status.Resting;
		}
	}
}
