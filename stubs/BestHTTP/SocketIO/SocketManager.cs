// Stand-in for BestHTTP 1.x's BestHTTP.SocketIO.SocketManager, handing on to the SocketIOClient package: a Socket.IO 2
// client (Engine.IO 3) to the URI's host, on the URI's path (".../socket.io/"). SocketOptions map onto SocketIOOptions
// (transport, timeout, reconnection). The package's events and the server's events, their JSON arguments decoded as
// BestHTTP decodes them (Dictionary<string, object>, List<object>, string, double, bool, null, byte[] attachments), are
// queued and delivered to the Socket's handlers on the main thread by HTTPUpdateDelegator. Emits are sent in order.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using BestHTTP.JSON;
using BestHTTP.SocketIO.Transports;
using SocketIOClient;
using SocketIOClient.Common;

namespace BestHTTP.SocketIO
{
	public sealed class SocketManager
	{
		private readonly SocketIOClient.SocketIO m_client;
		private readonly Socket m_socket;
		private readonly ConcurrentQueue<Action> m_events = new ConcurrentQueue<Action>();
		private readonly CancellationTokenSource m_cancel = new CancellationTokenSource();
		private readonly object m_sendLock = new object();
		private Task m_sending = Task.CompletedTask;
		// set once connected: later connections are reconnections
		private bool mb_connectedOnce;

		public SocketManager(Uri uri, SocketOptions options)
		{
			options = options ?? new SocketOptions();
			SocketIOOptions clientOptions = new SocketIOOptions();
			clientOptions.EIO = EngineIO.V3;
			clientOptions.Transport = options.ConnectWith == TransportTypes.WebSocket ? TransportProtocol.WebSocket : TransportProtocol.Polling;
			clientOptions.AutoUpgrade = false;
			clientOptions.Path = uri.AbsolutePath.TrimEnd('/');
			clientOptions.ConnectionTimeout = options.Timeout;
			clientOptions.Reconnection = options.Reconnection;
			clientOptions.ReconnectionAttempts = options.ReconnectionAttempts;
			clientOptions.ReconnectionDelayMax = (int)options.ReconnectionDelayMax.TotalMilliseconds;
			m_client = new SocketIOClient.SocketIO(new Uri(uri.GetLeftPart(UriPartial.Authority)), clientOptions, null);
			m_socket = new Socket(this);

			m_client.OnConnected += (sender, e) =>
			{
				Post("connect");
				if (mb_connectedOnce)
				{
					Post("reconnect");
				}
				mb_connectedOnce = true;
			};
			m_client.OnDisconnected += (sender, reason) => Post("disconnect");
			m_client.OnReconnectAttempt += (sender, attempt) =>
			{
				if (mb_connectedOnce || attempt > 1)
				{
					Post("reconnect_attempt", attempt);
					Post("reconnecting", attempt);
				}
			};
			m_client.OnReconnectError += (sender, exception) => Post("error", new Error(SocketIOErrors.Internal, exception.Message));
			m_client.OnError += (sender, message) => Post("error", new Error(SocketIOErrors.Custom, message));
			m_client.OnAny((eventName, context) =>
			{
				Post(eventName, context.RawText, Arguments(context));
				return Task.CompletedTask;
			});

			HTTPUpdateDelegator.Register(this);
			if (options.AutoConnect)
			{
				Open();
			}
		}

		// The "/" namespace.
		public Socket Socket
		{
			get { return m_socket; }
		}

		internal void Open()
		{
			m_client.ConnectAsync(m_cancel.Token).ContinueWith(connecting =>
			{
				if (connecting.IsFaulted && m_client.Options.Reconnection && !m_cancel.IsCancellationRequested)
				{
					Post("reconnect_failed");
				}
			});
		}

		internal void Close()
		{
			m_client.Options.Reconnection = false;
			m_cancel.Cancel();
			m_client.DisconnectAsync();
		}

		// Main thread (HTTPUpdateDelegator): delivers the queued events.
		internal void DeliverEvents()
		{
			Action deliver;
			while (m_events.TryDequeue(out deliver))
			{
				deliver();
			}
		}

		// Sends after the emits before it; dropped while not connected.
		internal void SendEvent(string _eventName, object[] _args)
		{
			lock (m_sendLock)
			{
				m_sending = m_sending.ContinueWith(previous => m_client.EmitAsync(_eventName, _args ?? new object[0])).Unwrap();
			}
		}

		private void Post(string _eventName, params object[] _args)
		{
			Post(_eventName, string.Empty, _args);
		}

		private void Post(string _eventName, string _payload, object[] _args)
		{
			m_events.Enqueue(() => m_socket.Dispatch(_eventName, new Packet(_eventName, _payload), _args));
		}

		// The event's arguments (its raw JSON array holds the event's name first), a binary placeholder as its bytes.
		private static object[] Arguments(IEventContext _context)
		{
			List<object> values = Json.DecodeArray(_context.RawText, null);
			values.RemoveAt(0);
			for (int i = 0; i < values.Count; i++)
			{
				Dictionary<string, object> placeholder = values[i] as Dictionary<string, object>;
				if (placeholder != null && placeholder.ContainsKey("_placeholder"))
				{
					values[i] = _context.GetValue<byte[]>(i);
				}
			}
			return values.ToArray();
		}
	}
}
