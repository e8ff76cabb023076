using UnityEngine;
using UnityEngine.Events;
using System;
using System.Collections.Generic;

//
// Per-object event bus: listeners register for one GameplayEvent type on this object and are called
// when an event of exactly that runtime type is sent to it (a CornHitEvent reaches CornHitEvent
// listeners only, not HitEvent ones). EventManager is the scene-wide instance of it.
//
public class GameplayEventSystem : MonoBehaviour
{
	#region private members

	// Built with the component, so that listeners may register before Awake (an inactive object is awakened late).
	[NonSerialized]
	private Dictionary<Type, List<UnityAction<GameplayEvent>>> m_listeners = new Dictionary<Type, List<UnityAction<GameplayEvent>>>();

	#endregion

	#region MonoBehaviour functions

	protected virtual void Awake()
	{
	}

	#endregion

	#region public functions

	public void RegisterListener<T>(UnityAction<GameplayEvent> _listener) where T : GameplayEvent
	{
		RegisterListener(typeof(T), _listener);
	}

	public void RegisterListener(Type _eventType, UnityAction<GameplayEvent> _listener)
	{
		List<UnityAction<GameplayEvent>> listeners;
		if (!m_listeners.TryGetValue(_eventType, out listeners))
		{
			listeners = new List<UnityAction<GameplayEvent>>();
			m_listeners[_eventType] = listeners;
		}
		listeners.Add(_listener);
	}

	public void UnregisterListener<T>(UnityAction<GameplayEvent> _listener) where T : GameplayEvent
	{
		UnregisterListener(typeof(T), _listener);
	}

	// As UnityEvent.RemoveListener: removes every registration of the same target and method,
	// so a new delegate made from the same method unregisters the one given at registration.
	public void UnregisterListener(Type _eventType, UnityAction<GameplayEvent> _listener)
	{
		List<UnityAction<GameplayEvent>> listeners;
		if (m_listeners.TryGetValue(_eventType, out listeners))
		{
			listeners.RemoveAll(_registered => _registered.Equals(_listener));
		}
	}

	public void SendEvent(GameplayEvent _event)
	{
		Dispatch(_event);
	}

	public void SendEvent<T>(T _event) where T : GameplayEvent
	{
		Dispatch(_event);
	}

	#endregion

	#region private functions

	// Listeners are called from a copy of the list: those added or removed by a listener
	// during the dispatch take effect from the next event on.
	private void Dispatch(GameplayEvent _event)
	{
		List<UnityAction<GameplayEvent>> listeners;
		if (!m_listeners.TryGetValue(_event.GetType(), out listeners) || listeners.Count == 0)
			return;

		UnityAction<GameplayEvent>[] calls = listeners.ToArray();
		_event.mb_received = true;
		for (int i = 0; i < calls.Length; i++)
		{
			calls[i](_event);
		}
	}

	#endregion
}
