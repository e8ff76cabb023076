// Stand-in for BestHTTP 1.x's BestHTTP.SocketIO.SocketManager: a Socket.IO 2 client (Engine.IO 3) over a WebSocket
// (System.Net.WebSockets.ClientWebSocket) to ws(s)://host/socket.io/?EIO=3&transport=websocket. Engine.IO packets:
// "0" open (its pingInterval/pingTimeout drive the client's "2" pings, answered by "3"), "1" close, "4" message;
// Socket.IO packets inside a message: "0" connect, "1" disconnect, "2" event (JSON array: name, then arguments),
// "4" error, "5" binary event (its byte[] attachments follow as binary frames). The connection runs on a background
// task; its events are queued and delivered to the Socket's handlers on the main thread by HTTPUpdateDelegator.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using BestHTTP.JSON;

namespace BestHTTP.SocketIO
{
	public sealed class SocketManager
	{
		// BestHTTP's ReconnectionDelay: the wait before attempt n is n times this, at most ReconnectionDelayMax.
		private static readonly TimeSpan s_reconnectionDelay = TimeSpan.FromMilliseconds(1000);

		private readonly Uri m_uri;
		private readonly SocketOptions m_options;
		private readonly Socket m_socket;
		private readonly ConcurrentQueue<Action> m_events = new ConcurrentQueue<Action>();
		// Outgoing WebSocket messages: a string (text frame) or a byte[] (binary frame), sent in order once connected.
		private readonly Channel<object> m_outgoing = Channel.CreateUnbounded<object>();
		private CancellationTokenSource m_cancel;

		public SocketManager(Uri uri, SocketOptions options)
		{
			m_options = options ?? new SocketOptions();
			m_uri = WebSocketUri(uri);
			m_socket = new Socket(this);
			HTTPUpdateDelegator.Register(this);
			if (m_options.AutoConnect)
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
			if (m_cancel != null)
			{
				return;
			}
			m_cancel = new CancellationTokenSource();
			CancellationToken cancel = m_cancel.Token;
			Task.Run(() => Run(cancel));
		}

		internal void Close()
		{
			if (m_cancel != null)
			{
				m_cancel.Cancel();
				m_cancel = null;
			}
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

		internal void SendEvent(string _eventName, object[] _args)
		{
			List<object> values = new List<object>();
			values.Add(_eventName);
			if (_args != null)
			{
				values.AddRange(_args);
			}
			List<byte[]> attachments = new List<byte[]>();
			string json = Json.EncodeArray(values, attachments);
			if (attachments.Count == 0)
			{
				m_outgoing.Writer.TryWrite("42" + json);
				return;
			}
			m_outgoing.Writer.TryWrite("45" + attachments.Count + "-" + json);
			foreach (byte[] attachment in attachments)
			{
				byte[] frame = new byte[attachment.Length + 1];
				frame[0] = 4;
				Buffer.BlockCopy(attachment, 0, frame, 1, attachment.Length);
				m_outgoing.Writer.TryWrite(frame);
			}
		}

		private void Post(string _eventName, string _payload, params object[] _args)
		{
			m_events.Enqueue(() => m_socket.Dispatch(_eventName, new Packet(_eventName, _payload), _args));
		}

		private static Uri WebSocketUri(Uri _uri)
		{
			UriBuilder builder = new UriBuilder(_uri);
			builder.Scheme = _uri.Scheme == "https" || _uri.Scheme == "wss" ? "wss" : "ws";
			if (_uri.IsDefaultPort)
			{
				builder.Port = -1;
			}
			string path = builder.Path;
			if (!path.Contains("socket.io"))
			{
				path = path.TrimEnd('/') + "/socket.io";
			}
			builder.Path = path.TrimEnd('/') + "/";
			string query = builder.Query.TrimStart('?');
			builder.Query = (query.Length > 0 ? query + "&" : string.Empty) + "EIO=3&transport=websocket";
			return builder.Uri;
		}

		// Connects, and reconnects as the options say, until closed.
		private async Task Run(CancellationToken _cancel)
		{
			int attempt = 0;
			while (!_cancel.IsCancellationRequested)
			{
				if (attempt > 0)
				{
					if (!m_options.Reconnection || attempt > m_options.ReconnectionAttempts)
					{
						Post("reconnect_failed", string.Empty);
						return;
					}
					Post("reconnect_attempt", string.Empty, attempt);
					Post("reconnecting", string.Empty, attempt);
					long delay = Math.Min(s_reconnectionDelay.Ticks * attempt, m_options.ReconnectionDelayMax.Ticks);
					try
					{
						await Task.Delay(TimeSpan.FromTicks(delay), _cancel);
					}
					catch (OperationCanceledException)
					{
						return;
					}
				}
				bool connected = await Connect(_cancel, attempt > 0);
				attempt = connected ? 1 : attempt + 1;
			}
		}

		// One connection, until it ends; true when the server accepted the namespace.
		private async Task<bool> Connect(CancellationToken _cancel, bool _reconnecting)
		{
			bool connected = false;
			using (ClientWebSocket webSocket = new ClientWebSocket())
			using (CancellationTokenSource connection = CancellationTokenSource.CreateLinkedTokenSource(_cancel))
			{
				SemaphoreSlim sending = new SemaphoreSlim(1, 1);
				try
				{
					// The attempt must reach the namespace's connect packet within Timeout.
					Task timeout = Task.Delay(m_options.Timeout, connection.Token).ContinueWith(task =>
					{
						if (!task.IsCanceled && !connected)
						{
							connection.Cancel();
						}
					});
					await webSocket.ConnectAsync(m_uri, connection.Token);
					Task writer = Task.Run(() => WriteOutgoing(webSocket, sending, connection.Token));
					long lastPong = DateTime.UtcNow.Ticks;
					string binaryPacket = null;
					int attachmentsMissing = 0;
					List<byte[]> attachments = new List<byte[]>();
					byte[] buffer = new byte[16384];
					while (webSocket.State == WebSocketState.Open)
					{
						MemoryStream received = new MemoryStream();
						WebSocketReceiveResult result;
						do
						{
							result = await webSocket.ReceiveAsync(new ArraySegment<byte>(buffer), connection.Token);
							received.Write(buffer, 0, result.Count);
						}
						while (!result.EndOfMessage);
						WebSocketMessageType type = result.MessageType;
						byte[] message = received.ToArray();
						if (type == WebSocketMessageType.Close)
						{
							await webSocket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, connection.Token);
							break;
						}
						if (type == WebSocketMessageType.Binary)
						{
							if (binaryPacket != null && message.Length > 0)
							{
								byte[] data = new byte[message.Length - 1];
								Buffer.BlockCopy(message, 1, data, 0, data.Length);
								attachments.Add(data);
								if (--attachmentsMissing == 0)
								{
									PostEvent(binaryPacket, attachments);
									binaryPacket = null;
									attachments = new List<byte[]>();
								}
							}
							continue;
						}
						string text = Encoding.UTF8.GetString(message);
						if (text.Length == 0)
						{
							continue;
						}
						switch (text[0])
						{
							case '0':
								Dictionary<string, object> open = Json.Decode(text.Substring(1)) as Dictionary<string, object>;
								double pingInterval = open != null && open.ContainsKey("pingInterval") ? (double)open["pingInterval"] : 25000.0;
								double pingTimeout = open != null && open.ContainsKey("pingTimeout") ? (double)open["pingTimeout"] : 5000.0;
								Task pinger = Task.Run(() => Ping(webSocket, sending, connection, pingInterval, pingTimeout, () => Interlocked.Read(ref lastPong)));
								break;
							case '1':
								connection.Cancel();
								break;
							case '2':
								await SendText(webSocket, sending, "3" + text.Substring(1), connection.Token);
								break;
							case '3':
								Interlocked.Exchange(ref lastPong, DateTime.UtcNow.Ticks);
								break;
							case '4':
								string packet = text.Substring(1);
								if (packet.Length == 0)
								{
									break;
								}
								switch (packet[0])
								{
									case '0':
										if (!connected)
										{
											connected = true;
											Post("connect", string.Empty);
											if (_reconnecting)
											{
												Post("reconnect", string.Empty);
											}
										}
										break;
									case '1':
										if (connected)
										{
											connected = false;
											Post("disconnect", string.Empty);
										}
										break;
									case '2':
										PostEvent(packet, null);
										break;
									case '4':
										PostError(packet);
										break;
									case '5':
										int dash = packet.IndexOf('-');
										attachmentsMissing = int.Parse(packet.Substring(1, dash - 1));
										binaryPacket = packet.Substring(0, 1) + packet.Substring(dash + 1);
										if (attachmentsMissing == 0)
										{
											PostEvent(binaryPacket, attachments);
											binaryPacket = null;
										}
										break;
								}
								break;
						}
						if (connection.IsCancellationRequested)
						{
							break;
						}
					}
				}
				catch (Exception exception)
				{
					if (_cancel.IsCancellationRequested)
					{
						return connected;
					}
					if (!connected)
					{
						Post("error", string.Empty, new Error(SocketIOErrors.Internal, exception is OperationCanceledException ? "Connection timed out" : exception.Message));
					}
				}
				finally
				{
					connection.Cancel();
				}
				if (connected && !_cancel.IsCancellationRequested)
				{
					Post("disconnect", string.Empty);
				}
				return connected;
			}
		}

		// A Socket.IO event or binary event packet ("2[...]" or "5[...]", after the attachment count): namespace, id,
		// then the JSON array of the name and the arguments.
		private void PostEvent(string _packet, List<byte[]> _attachments)
		{
			string payload = Payload(_packet);
			if (payload == null)
			{
				return;
			}
			List<object> values = Json.DecodeArray(payload, _attachments);
			if (values == null || values.Count == 0)
			{
				return;
			}
			string eventName = values[0] as string;
			values.RemoveAt(0);
			Post(eventName, payload, values.ToArray());
		}

		private void PostError(string _packet)
		{
			string payload = Payload(_packet);
			object error = payload != null && payload.Length > 0 ? Json.Decode(payload) : null;
			Dictionary<string, object> fields = error as Dictionary<string, object>;
			string message = fields != null && fields.ContainsKey("message") ? fields["message"] as string : (error != null ? error.ToString() : string.Empty);
			Post("error", payload ?? string.Empty, new Error(SocketIOErrors.Custom, message));
		}

		// The JSON part of a Socket.IO packet for the "/" namespace, or null for another namespace.
		private static string Payload(string _packet)
		{
			int i = 1;
			if (i < _packet.Length && _packet[i] == '/')
			{
				int comma = _packet.IndexOf(',', i);
				string nsp = comma < 0 ? _packet.Substring(i) : _packet.Substring(i, comma - i);
				if (nsp != "/")
				{
					return null;
				}
				i = comma < 0 ? _packet.Length : comma + 1;
			}
			while (i < _packet.Length && char.IsDigit(_packet[i]))
			{
				i++;
			}
			return _packet.Substring(i);
		}

		private async Task WriteOutgoing(ClientWebSocket _webSocket, SemaphoreSlim _sending, CancellationToken _cancel)
		{
			try
			{
				while (await m_outgoing.Reader.WaitToReadAsync(_cancel))
				{
					object message;
					while (m_outgoing.Reader.TryRead(out message))
					{
						if (message is string)
						{
							await SendText(_webSocket, _sending, (string)message, _cancel);
						}
						else
						{
							await Send(_webSocket, _sending, (byte[])message, WebSocketMessageType.Binary, _cancel);
						}
					}
				}
			}
			catch (Exception)
			{
				// The connection ended; Connect reports it.
			}
		}

		private static async Task Ping(ClientWebSocket _webSocket, SemaphoreSlim _sending, CancellationTokenSource _connection, double _interval, double _timeout, Func<long> _lastPong)
		{
			try
			{
				while (!_connection.IsCancellationRequested)
				{
					await Task.Delay(TimeSpan.FromMilliseconds(_interval), _connection.Token);
					if (DateTime.UtcNow.Ticks - _lastPong() > TimeSpan.FromMilliseconds(_interval + _timeout).Ticks)
					{
						// No pong: the connection is dead.
						_connection.Cancel();
						return;
					}
					await SendText(_webSocket, _sending, "2", _connection.Token);
				}
			}
			catch (Exception)
			{
				// The connection ended; Connect reports it.
			}
		}

		private static Task SendText(ClientWebSocket _webSocket, SemaphoreSlim _sending, string _text, CancellationToken _cancel)
		{
			return Send(_webSocket, _sending, Encoding.UTF8.GetBytes(_text), WebSocketMessageType.Text, _cancel);
		}

		private static async Task Send(ClientWebSocket _webSocket, SemaphoreSlim _sending, byte[] _data, WebSocketMessageType _type, CancellationToken _cancel)
		{
			await _sending.WaitAsync(_cancel);
			try
			{
				await _webSocket.SendAsync(new ArraySegment<byte>(_data), _type, true, _cancel);
			}
			finally
			{
				_sending.Release();
			}
		}
	}
}
