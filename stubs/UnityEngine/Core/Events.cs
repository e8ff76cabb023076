// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent with runtime listeners (persistent,
// inspector-wired calls are scene data, which the stand-in does not have).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 _arg0);
	public delegate void UnityAction<T0, T1>(T0 _arg0, T1 _arg1);
	public delegate void UnityAction<T0, T1, T2>(T0 _arg0, T1 _arg1, T2 _arg2);
	public delegate void UnityAction<T0, T1, T2, T3>(T0 _arg0, T1 _arg1, T2 _arg2, T3 _arg3);

	[Serializable]
	public abstract class UnityEventBase
	{
		[NonSerialized]
		private List<Delegate> m_listeners = new List<Delegate>();

		internal void Add(Delegate _listener)
		{
			if (_listener != null)
			{
				Listeners().Add(_listener);
			}
		}

		/// <summary>As Unity: removes every registration of the same target and method.</summary>
		internal void Remove(Delegate _listener)
		{
			if (_listener != null)
			{
				Listeners().RemoveAll(d => d.Target == _listener.Target && d.Method == _listener.Method);
			}
		}

		internal Delegate[] Snapshot()
		{
			return Listeners().ToArray();
		}

		private List<Delegate> Listeners()
		{
			if (m_listeners == null)
			{
				m_listeners = new List<Delegate>();
			}
			return m_listeners;
		}

		public void RemoveAllListeners()
		{
			Listeners().Clear();
		}

		public int GetPersistentEventCount()
		{
			// This stub always gives 0, since it has no persistent listeners, while Unity counts
			// the listeners wired in the Inspector.
			return 0;
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction _call) { Add(_call); }
		public void RemoveListener(UnityAction _call) { Remove(_call); }

		public void Invoke()
		{
			foreach (Delegate listener in Snapshot())
			{
				((UnityAction)listener)();
			}
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> _call) { Add(_call); }
		public void RemoveListener(UnityAction<T0> _call) { Remove(_call); }

		public void Invoke(T0 _arg0)
		{
			foreach (Delegate listener in Snapshot())
			{
				((UnityAction<T0>)listener)(_arg0);
			}
		}
	}

	[Serializable]
	public class UnityEvent<T0, T1> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1> _call) { Add(_call); }
		public void RemoveListener(UnityAction<T0, T1> _call) { Remove(_call); }

		public void Invoke(T0 _arg0, T1 _arg1)
		{
			foreach (Delegate listener in Snapshot())
			{
				((UnityAction<T0, T1>)listener)(_arg0, _arg1);
			}
		}
	}

	[Serializable]
	public class UnityEvent<T0, T1, T2> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1, T2> _call) { Add(_call); }
		public void RemoveListener(UnityAction<T0, T1, T2> _call) { Remove(_call); }

		public void Invoke(T0 _arg0, T1 _arg1, T2 _arg2)
		{
			foreach (Delegate listener in Snapshot())
			{
				((UnityAction<T0, T1, T2>)listener)(_arg0, _arg1, _arg2);
			}
		}
	}

	[Serializable]
	public class UnityEvent<T0, T1, T2, T3> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1, T2, T3> _call) { Add(_call); }
		public void RemoveListener(UnityAction<T0, T1, T2, T3> _call) { Remove(_call); }

		public void Invoke(T0 _arg0, T1 _arg1, T2 _arg2, T3 _arg3)
		{
			foreach (Delegate listener in Snapshot())
			{
				((UnityAction<T0, T1, T2, T3>)listener)(_arg0, _arg1, _arg2, _arg3);
			}
		}
	}
}
