// Stand-in for Unity's coroutines: Coroutine, YieldInstruction and the WaitFor* instructions, CustomYieldInstruction,
// WaitUntil/WaitWhile, AsyncOperation, and the scheduler that resumes them in the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;

		public WaitForSeconds(float _seconds)
		{
			m_Seconds = _seconds;
		}
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			return keepWaiting;
		}

		public virtual void Reset()
		{
		}
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		private readonly Func<bool> m_Predicate;

		public WaitUntil(Func<bool> _predicate)
		{
			m_Predicate = _predicate;
		}

		public override bool keepWaiting
		{
			get { return !m_Predicate(); }
		}
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		private readonly Func<bool> m_Predicate;

		public WaitWhile(Func<bool> _predicate)
		{
			m_Predicate = _predicate;
		}

		public override bool keepWaiting
		{
			get { return m_Predicate(); }
		}
	}

	/// <summary>Waits in unscaled time (Time.realtimeSinceStartup, which the loop advances).</summary>
	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		private readonly float m_WaitUntil;

		public WaitForSecondsRealtime(float _time)
		{
			m_WaitUntil = Time.realtimeSinceStartup + _time;
		}

		public override bool keepWaiting
		{
			get { return Time.realtimeSinceStartup + Time.k_epsilon < m_WaitUntil; }
		}
	}

	/// <summary>
	/// This class has no completed event, unlike Unity's AsyncOperation, which raises one when the
	/// operation ends; here the end shows only through isDone, which the scheduler polls.
	/// </summary>
	public class AsyncOperation : YieldInstruction
	{
		internal bool mb_isDone;
		internal float m_progress;
		private bool mb_allowSceneActivation = true;

		public bool isDone
		{
			get { return mb_isDone; }
		}

		public float progress
		{
			get { return m_progress; }
		}

		public int priority { get; set; }

		public bool allowSceneActivation
		{
			get { return mb_allowSceneActivation; }
			set { mb_allowSceneActivation = value; }
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal enum Wait
		{
			None,
			NextFrame,
			Seconds,
			FixedUpdate,
			EndOfFrame,
			Routine,
			Async
		}

		internal readonly MonoBehaviour m_owner;
		internal readonly IEnumerator m_routine;
		internal readonly string m_methodName;
		internal bool mb_done;
		internal Wait m_wait;
		internal int m_waitFrame;
		internal double m_waitUntil;
		internal AsyncOperation m_waitOperation;
		internal List<Coroutine> m_waiters;

		internal Coroutine(MonoBehaviour _owner, IEnumerator _routine, string _methodName)
		{
			m_owner = _owner;
			m_routine = _routine;
			m_methodName = _methodName;
		}
	}

	/// <summary>Runs the coroutines: each resumes in the phase of the frame its last yield asks for.</summary>
	internal static class CoroutineScheduler
	{
		internal enum Phase
		{
			Update,
			FixedUpdate,
			EndOfFrame
		}

		private static readonly List<Coroutine> s_all = new List<Coroutine>();
		internal static bool s_inEndOfFrame;

		internal static Coroutine Start(MonoBehaviour _owner, IEnumerator _routine, string _methodName)
		{
			if (!_owner.IsAlive() || !_owner.m_gameObject.mb_live)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + _owner.name + "' is inactive!");
				return null;
			}
			Coroutine coroutine = new Coroutine(_owner, _routine, _methodName);
			Register(coroutine);
			Resume(coroutine);
			return coroutine;
		}

		private static void Register(Coroutine _coroutine)
		{
			s_all.Add(_coroutine);
			if (_coroutine.m_owner.m_coroutines == null)
			{
				_coroutine.m_owner.m_coroutines = new List<Coroutine>();
			}
			_coroutine.m_owner.m_coroutines.Add(_coroutine);
		}

		/// <summary>Runs the routine to its next yield and records what it waits for.</summary>
		private static void Resume(Coroutine _coroutine)
		{
			while (true)
			{
				_coroutine.m_wait = Coroutine.Wait.None;
				bool running;
				try
				{
					running = _coroutine.m_routine.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e, _coroutine.m_owner);
					Finish(_coroutine, false);
					return;
				}
				if (_coroutine.mb_done)
				{
					return;
				}
				if (!running)
				{
					Finish(_coroutine, true);
					return;
				}
				object yielded = _coroutine.m_routine.Current;
				_coroutine.m_waitFrame = Time.frameCount;
				if (yielded == null)
				{
					_coroutine.m_wait = Coroutine.Wait.NextFrame;
				}
				else if (yielded is WaitForSeconds)
				{
					_coroutine.m_wait = Coroutine.Wait.Seconds;
					_coroutine.m_waitUntil = Time.Now + ((WaitForSeconds)yielded).m_Seconds;
				}
				else if (yielded is WaitForFixedUpdate)
				{
					_coroutine.m_wait = Coroutine.Wait.FixedUpdate;
				}
				else if (yielded is WaitForEndOfFrame)
				{
					_coroutine.m_wait = Coroutine.Wait.EndOfFrame;
					_coroutine.m_waitFrame = s_inEndOfFrame ? Time.frameCount : Time.frameCount - 1;
				}
				else if (yielded is Coroutine)
				{
					Coroutine other = (Coroutine)yielded;
					if (other.mb_done)
					{
						continue;
					}
					WaitOn(_coroutine, other);
				}
				else if (yielded is AsyncOperation)
				{
					_coroutine.m_wait = Coroutine.Wait.Async;
					_coroutine.m_waitOperation = (AsyncOperation)yielded;
				}
				else if (yielded is IEnumerator)
				{
					// A nested routine (or CustomYieldInstruction) runs as a child coroutine, started now.
					Coroutine child = new Coroutine(_coroutine.m_owner, (IEnumerator)yielded, null);
					Register(child);
					WaitOn(_coroutine, child);
					Resume(child);
				}
				else
				{
					_coroutine.m_wait = Coroutine.Wait.NextFrame;
				}
				return;
			}
		}

		private static void WaitOn(Coroutine _waiter, Coroutine _other)
		{
			_waiter.m_wait = Coroutine.Wait.Routine;
			if (_other.m_waiters == null)
			{
				_other.m_waiters = new List<Coroutine>();
			}
			_other.m_waiters.Add(_waiter);
		}

		private static void Finish(Coroutine _coroutine, bool _resumeWaiters)
		{
			Kill(_coroutine);
			if (!_resumeWaiters || _coroutine.m_waiters == null)
			{
				return;
			}
			foreach (Coroutine waiter in _coroutine.m_waiters)
			{
				if (!waiter.mb_done && waiter.m_wait == Coroutine.Wait.Routine)
				{
					Resume(waiter);
				}
			}
		}

		private static void Kill(Coroutine _coroutine)
		{
			if (_coroutine.mb_done)
			{
				return;
			}
			_coroutine.mb_done = true;
			if (_coroutine.m_owner.m_coroutines != null)
			{
				_coroutine.m_owner.m_coroutines.Remove(_coroutine);
			}
		}

		/// <summary>Resumes the coroutines whose wait ends in this phase.</summary>
		internal static void Run(Phase _phase)
		{
			Coroutine[] snapshot = s_all.ToArray();
			int frame = Time.frameCount;
			foreach (Coroutine coroutine in snapshot)
			{
				if (coroutine.mb_done)
				{
					continue;
				}
				bool ready = false;
				switch (coroutine.m_wait)
				{
					case Coroutine.Wait.NextFrame:
						ready = _phase == Phase.Update && frame > coroutine.m_waitFrame;
						break;
					case Coroutine.Wait.Seconds:
						ready = _phase == Phase.Update && frame > coroutine.m_waitFrame && Time.s_time + Time.k_epsilon >= coroutine.m_waitUntil;
						break;
					case Coroutine.Wait.Async:
						ready = _phase == Phase.Update && frame > coroutine.m_waitFrame && coroutine.m_waitOperation.isDone;
						break;
					case Coroutine.Wait.FixedUpdate:
						ready = _phase == Phase.FixedUpdate;
						break;
					case Coroutine.Wait.EndOfFrame:
						ready = _phase == Phase.EndOfFrame && frame > coroutine.m_waitFrame;
						break;
				}
				if (ready)
				{
					Resume(coroutine);
				}
			}
			s_all.RemoveAll(c => c.mb_done);
		}

		internal static void Stop(MonoBehaviour _owner, IEnumerator _routine)
		{
			if (_routine == null || _owner.m_coroutines == null)
			{
				return;
			}
			foreach (Coroutine coroutine in _owner.m_coroutines.ToArray())
			{
				if (coroutine.m_routine == _routine)
				{
					Kill(coroutine);
				}
			}
		}

		internal static void Stop(MonoBehaviour _owner, Coroutine _coroutine)
		{
			if (_coroutine != null && ReferenceEquals(_coroutine.m_owner, _owner))
			{
				Kill(_coroutine);
			}
		}

		internal static void Stop(MonoBehaviour _owner, string _methodName)
		{
			if (_owner.m_coroutines == null)
			{
				return;
			}
			foreach (Coroutine coroutine in _owner.m_coroutines.ToArray())
			{
				if (coroutine.m_methodName == _methodName)
				{
					Kill(coroutine);
				}
			}
		}

		internal static void StopAll(MonoBehaviour _owner)
		{
			if (_owner.m_coroutines == null || _owner.m_coroutines.Count == 0)
			{
				return;
			}
			foreach (Coroutine coroutine in _owner.m_coroutines.ToArray())
			{
				Kill(coroutine);
			}
		}

		internal static void Clear()
		{
			foreach (Coroutine coroutine in s_all)
			{
				coroutine.mb_done = true;
			}
			s_all.Clear();
			s_inEndOfFrame = false;
		}
	}
}
