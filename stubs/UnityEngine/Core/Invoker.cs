// Stand-in for Unity's MonoBehaviour.Invoke/InvokeRepeating scheduling (scaled time, after the Update coroutines).
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class Invoker
	{
		private sealed class Entry
		{
			internal MonoBehaviour m_target;
			internal string m_methodName;
			internal double m_time;
			internal float m_repeatRate;
			internal int m_frame;
			internal bool mb_cancelled;
		}

		private static readonly List<Entry> s_entries = new List<Entry>();

		internal static void Add(MonoBehaviour _target, string _methodName, float _time, float _repeatRate)
		{
			s_entries.Add(new Entry
			{
				m_target = _target,
				m_methodName = _methodName,
				m_time = Time.Now + _time,
				m_repeatRate = _repeatRate,
				m_frame = Time.frameCount
			});
		}

		internal static void Cancel(MonoBehaviour _target, string _methodName)
		{
			if ((object)_target == null)
			{
				return;
			}
			foreach (Entry entry in s_entries)
			{
				if (ReferenceEquals(entry.m_target, _target) && (_methodName == null || entry.m_methodName == _methodName))
				{
					entry.mb_cancelled = true;
				}
			}
		}

		internal static bool IsInvoking(MonoBehaviour _target, string _methodName)
		{
			foreach (Entry entry in s_entries)
			{
				if (!entry.mb_cancelled && ReferenceEquals(entry.m_target, _target) && (_methodName == null || entry.m_methodName == _methodName))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>Calls what is due this frame (each at most once a frame), in the order it falls due.</summary>
		internal static void Run()
		{
			List<Entry> due = new List<Entry>();
			foreach (Entry entry in s_entries)
			{
				if (!entry.mb_cancelled && Time.frameCount > entry.m_frame && entry.m_time <= Time.s_time + Time.k_epsilon)
				{
					due.Add(entry);
				}
			}
			due.Sort((a, b) => a.m_time.CompareTo(b.m_time));
			foreach (Entry entry in due)
			{
				if (entry.mb_cancelled)
				{
					continue;
				}
				if (!entry.m_target.IsAlive())
				{
					entry.mb_cancelled = true;
					continue;
				}
				if (entry.m_repeatRate > 0f)
				{
					entry.m_time += entry.m_repeatRate;
					entry.m_frame = Time.frameCount;
				}
				else
				{
					entry.mb_cancelled = true;
				}
				MessageMethod method = MessageTable.Get(entry.m_target.GetType()).Parameterless(entry.m_methodName);
				if (method == null)
				{
					Debug.LogError("Trying to Invoke method: " + entry.m_target.GetType().Name + "." + entry.m_methodName + " couldn't be called.");
					entry.mb_cancelled = true;
					continue;
				}
				Messenger.Call(entry.m_target, method);
			}
			s_entries.RemoveAll(e => e.mb_cancelled);
		}

		internal static void Clear()
		{
			s_entries.Clear();
		}
	}
}
