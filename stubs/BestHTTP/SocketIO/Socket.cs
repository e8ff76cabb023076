// Stand-in for BestHTTP's BestHTTP.SocketIO.Socket: the "/" namespace of a SocketManager. On/Once register handlers
// for an event (server events, and "connect", "disconnect", "reconnect", "reconnecting", "reconnect_attempt",
// "reconnect_failed", "error" raised by the connection); handlers run on the Unity main thread. Emit sends an event
// with its arguments (byte[] arguments go as binary attachments).
using System;
using System.Collections.Generic;
using BestHTTP.SocketIO.Events;

namespace BestHTTP.SocketIO
{
	public sealed class Socket
	{
		private readonly SocketManager m_manager;
		private readonly Dictionary<string, List<KeyValuePair<SocketIOCallback, bool>>> m_handlers = new Dictionary<string, List<KeyValuePair<SocketIOCallback, bool>>>();

		internal Socket(SocketManager _manager)
		{
			m_manager = _manager;
		}

		public void On(string eventName, SocketIOCallback callback)
		{
			AddHandler(eventName, callback, false);
		}

		public void Once(string eventName, SocketIOCallback callback)
		{
			AddHandler(eventName, callback, true);
		}

		public Socket Emit(string eventName, params object[] args)
		{
			m_manager.SendEvent(eventName, args);
			return this;
		}

		private void AddHandler(string _eventName, SocketIOCallback _callback, bool _once)
		{
			List<KeyValuePair<SocketIOCallback, bool>> handlers;
			if (!m_handlers.TryGetValue(_eventName, out handlers))
			{
				handlers = new List<KeyValuePair<SocketIOCallback, bool>>();
				m_handlers[_eventName] = handlers;
			}
			handlers.Add(new KeyValuePair<SocketIOCallback, bool>(_callback, _once));
		}

		// Main thread: calls the event's handlers, dropping the Once ones. A handler that throws raises "error" (User).
		internal void Dispatch(string _eventName, Packet _packet, object[] _args)
		{
			List<KeyValuePair<SocketIOCallback, bool>> handlers;
			if (!m_handlers.TryGetValue(_eventName, out handlers))
			{
				return;
			}
			KeyValuePair<SocketIOCallback, bool>[] calls = handlers.ToArray();
			handlers.RemoveAll(handler => handler.Value);
			for (int i = 0; i < calls.Length; i++)
			{
				try
				{
					calls[i].Key(this, _packet, _args);
				}
				catch (Exception exception)
				{
					if (_eventName == "error")
					{
						UnityEngine.Debug.LogException(exception);
					}
					else
					{
						Dispatch("error", new Packet("error", string.Empty), new object[] { new Error(SocketIOErrors.User, exception.Message) });
					}
				}
			}
		}
	}
}
