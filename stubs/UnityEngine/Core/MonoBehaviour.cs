// Stand-in for UnityEngine.MonoBehaviour: the base of the game's scripts, with coroutines and Invoke.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		/// <summary>The coroutines this behaviour runs (kept by CoroutineScheduler).</summary>
		internal List<Coroutine> m_coroutines;

		// ---- Coroutines ----

		public Coroutine StartCoroutine(IEnumerator _routine)
		{
			if (_routine == null)
			{
				Debug.LogError("StartCoroutine: routine is null");
				return null;
			}
			return CoroutineScheduler.Start(this, _routine, null);
		}

		public Coroutine StartCoroutine(string _methodName)
		{
			return StartCoroutine(_methodName, null);
		}

		public Coroutine StartCoroutine(string _methodName, object _value)
		{
			MessageMethod method = MessageTable.Get(GetType()).FindMethod(_methodName, _value);
			if (method == null || !typeof(IEnumerator).IsAssignableFrom(method.m_method.ReturnType))
			{
				Debug.LogError("Coroutine '" + _methodName + "' couldn't be started!");
				return null;
			}
			IEnumerator routine;
			try
			{
				routine = (IEnumerator)method.Invoke(this, _value);
			}
			catch (System.Exception e)
			{
				Debug.LogException(e, this);
				return null;
			}
			return CoroutineScheduler.Start(this, routine, _methodName);
		}

		public void StopCoroutine(IEnumerator _routine)
		{
			CoroutineScheduler.Stop(this, _routine);
		}

		public void StopCoroutine(Coroutine _routine)
		{
			CoroutineScheduler.Stop(this, _routine);
		}

		public void StopCoroutine(string _methodName)
		{
			CoroutineScheduler.Stop(this, _methodName);
		}

		public void StopAllCoroutines()
		{
			CoroutineScheduler.StopAll(this);
		}

		// ---- Invoke ----

		public void Invoke(string _methodName, float _time)
		{
			Invoker.Add(this, _methodName, _time, -1f);
		}

		public void InvokeRepeating(string _methodName, float _time, float _repeatRate)
		{
			Invoker.Add(this, _methodName, _time, _repeatRate);
		}

		public void CancelInvoke()
		{
			Invoker.Cancel(this, null);
		}

		public void CancelInvoke(string _methodName)
		{
			Invoker.Cancel(this, _methodName);
		}

		public bool IsInvoking()
		{
			return Invoker.IsInvoking(this, null);
		}

		public bool IsInvoking(string _methodName)
		{
			return Invoker.IsInvoking(this, _methodName);
		}

		public static void print(object _message)
		{
			Debug.Log(_message);
		}
	}
}
