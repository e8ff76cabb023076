// Stand-in for the game's online session server (the studio's Socket.IO 2 server for its debug builds, which cannot be
// had): what OnlineManager (src/Assets/Online/OnlineManager.cs) emits to it and listens for. A test starts it
// in-process; it speaks Engine.IO 3 / Socket.IO 2 over a WebSocket on 127.0.0.1, on a free port (Url is what
// OnlineConfig.serverURL points at), and:
// - "session" (userId, type, device): opens a session for the socket, answers "sessioninfo" {id, socketId} and sends
//   the "clientlist.response" {"1": [{socketId, sessionId, userId, friendlyUserName}]} of the sessions one can follow
//   (type "unity": the masters), to every socket when that list changes;
// - "subscribe.query" (masterSocketId, slaveSocketId): the slave follows the master's session: "subscribe.response"
//   (error or "", false) to the slave, ("", true, {socketId, userId}) to the master, then the session's scene
//   ("scene.sync") and save ("save.sync") to the slave;
// - "frame" (counter, bytes, sessionId, _): kept in the session's memory, and relayed to the session's slaves as
//   "frame" (counter, base64 bytes);
// - "replay" (sessionId): the frames the session kept, sent back in order to the asking socket as "frame";
// - "scene.set" (scene, sessionId), "save.set" (bytes): kept, and synced to the session's slaves;
// - "log", "exception" (text, userId), "screenshot.save" (bytes): kept (Logs, Exceptions, Screenshots);
// - a master's connection closing: "master.disconnect" to its slaves, and a new client list to everyone.
// Drop(socketId) cuts a client's connection as a lost network would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;

public sealed class SessionServer : IDisposable
{
	sealed class Client
	{
		public string SocketId;
		public TcpClient Tcp;
		public WebSocket WebSocket;
		public readonly Channel<string> Outgoing = Channel.CreateUnbounded<string>();
		public Session Session;		// the session it opened
		public Session Following;	// the master's session it subscribed to
	}

	sealed class Session
	{
		public string Id;
		public string UserId;
		public string Type;
		public string Device;
		public Client Owner;
		public string Scene;
		public byte[] Save;
		public readonly List<object[]> Frames = new List<object[]>();
		public readonly List<Client> Slaves = new List<Client>();
	}

	readonly object m_lock = new object();
	readonly TcpListener m_listener;
	readonly CancellationTokenSource m_stop = new CancellationTokenSource();
	readonly List<Client> m_clients = new List<Client>();
	readonly List<string> m_logs = new List<string>();
	readonly List<string> m_exceptions = new List<string>();
	readonly List<byte[]> m_screenshots = new List<byte[]>();
	int m_lastId;

	public string Url { get; private set; }

	public string[] Logs
	{
		get { lock (m_lock) { return m_logs.ToArray(); } }
	}

	public string[] Exceptions
	{
		get { lock (m_lock) { return m_exceptions.ToArray(); } }
	}

	public byte[][] Screenshots
	{
		get { lock (m_lock) { return m_screenshots.ToArray(); } }
	}

	public static SessionServer Start()
	{
		return new SessionServer();
	}

	SessionServer()
	{
		m_listener = new TcpListener(IPAddress.Loopback, 0);
		m_listener.Start();
		Url = "http://127.0.0.1:" + ((IPEndPoint)m_listener.LocalEndpoint).Port + "/socket.io/";
		Task.Run(Accept);
	}

	// The socket ids of the slaves following the session of the master's socket.
	public string[] SlavesOf(string _masterSocketId)
	{
		lock (m_lock)
		{
			Client master = m_clients.Find(c => c.SocketId == _masterSocketId);
			return master == null || master.Session == null ? new string[0] : master.Session.Slaves.ConvertAll(c => c.SocketId).ToArray();
		}
	}

	public void Drop(string _socketId)
	{
		Client client;
		lock (m_lock)
		{
			client = m_clients.Find(c => c.SocketId == _socketId);
		}
		if (client != null)
		{
			Leave(client);
			client.Tcp.Close();
		}
	}

	public void Dispose()
	{
		m_stop.Cancel();
		m_listener.Stop();
		lock (m_lock)
		{
			foreach (Client client in m_clients)
			{
				client.Tcp.Close();
			}
		}
	}

	async Task Accept()
	{
		while (!m_stop.IsCancellationRequested)
		{
			TcpClient tcp;
			try
			{
				tcp = await m_listener.AcceptTcpClientAsync(m_stop.Token);
			}
			catch (Exception)
			{
				return;
			}
			_ = Task.Run(() => Serve(tcp));
		}
	}

	// The WebSocket handshake, Engine.IO's open packet and Socket.IO's connect to "/", then the client's packets.
	async Task Serve(TcpClient _tcp)
	{
		Client client = new Client { Tcp = _tcp, SocketId = NewId("socket") };
		try
		{
			NetworkStream stream = _tcp.GetStream();
			string key = ReadUpgradeKey(stream);
			if (key == null)
			{
				stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 400 Bad Request\r\nContent-Length: 0\r\nConnection: close\r\n\r\n"));
				return;
			}
			string accept = Convert.ToBase64String(SHA1.HashData(Encoding.ASCII.GetBytes(key + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11")));
			stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: " + accept + "\r\n\r\n"));
			client.WebSocket = WebSocket.CreateFromStream(stream, new WebSocketCreationOptions { IsServer = true });
			lock (m_lock)
			{
				m_clients.Add(client);
			}
			_ = Task.Run(() => Write(client));
			Send(client, "0{\"sid\":\"" + client.SocketId + "\",\"upgrades\":[],\"pingInterval\":25000,\"pingTimeout\":60000}");
			Send(client, "40");
			await Read(client);
		}
		catch (Exception)
		{
			// the connection ended
		}
		finally
		{
			Leave(client);
			_tcp.Close();
		}
	}

	// The Sec-WebSocket-Key of a GET /socket.io/?EIO=3&transport=websocket upgrade request, else null.
	static string ReadUpgradeKey(Stream _stream)
	{
		StringBuilder request = new StringBuilder();
		while (!request.ToString().EndsWith("\r\n\r\n"))
		{
			int b = _stream.ReadByte();
			if (b < 0)
			{
				return null;
			}
			request.Append((char)b);
		}
		string[] lines = request.ToString().Split("\r\n");
		if (!lines[0].StartsWith("GET /socket.io/") || !lines[0].Contains("EIO=3") || !lines[0].Contains("transport=websocket"))
		{
			return null;
		}
		foreach (string line in lines)
		{
			if (line.StartsWith("Sec-WebSocket-Key:", StringComparison.OrdinalIgnoreCase))
			{
				return line.Substring(line.IndexOf(':') + 1).Trim();
			}
		}
		return null;
	}

	async Task Read(Client _client)
	{
		byte[] buffer = new byte[16384];
		string binaryEvent = null;
		int attachmentsMissing = 0;
		List<byte[]> attachments = new List<byte[]>();
		while (_client.WebSocket.State == WebSocketState.Open)
		{
			MemoryStream message = new MemoryStream();
			WebSocketReceiveResult result;
			do
			{
				result = await _client.WebSocket.ReceiveAsync(new ArraySegment<byte>(buffer), m_stop.Token);
				message.Write(buffer, 0, result.Count);
			}
			while (!result.EndOfMessage);
			if (result.MessageType == WebSocketMessageType.Close)
			{
				return;
			}
			byte[] data = message.ToArray();
			if (result.MessageType == WebSocketMessageType.Binary)
			{
				// an attachment of the binary event: Engine.IO's message type byte, then the bytes
				if (binaryEvent != null && data.Length > 0)
				{
					attachments.Add(data[1..]);
					if (--attachmentsMissing == 0)
					{
						OnEvent(_client, binaryEvent, attachments);
						binaryEvent = null;
						attachments = new List<byte[]>();
					}
				}
				continue;
			}
			string text = Encoding.UTF8.GetString(data);
			if (text.StartsWith("2"))
			{
				Send(_client, "3" + text.Substring(1));
			}
			else if (text == "1" || text.StartsWith("41"))
			{
				return;
			}
			else if (text.StartsWith("42"))
			{
				OnEvent(_client, text.Substring(2), null);
			}
			else if (text.StartsWith("45"))
			{
				int dash = text.IndexOf('-');
				attachmentsMissing = int.Parse(text.Substring(2, dash - 2));
				binaryEvent = text.Substring(dash + 1);
			}
		}
	}

	async Task Write(Client _client)
	{
		try
		{
			await foreach (string text in _client.Outgoing.Reader.ReadAllAsync(m_stop.Token))
			{
				await _client.WebSocket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(text)), WebSocketMessageType.Text, true, m_stop.Token);
			}
		}
		catch (Exception)
		{
			// the connection ended
		}
	}

	void OnEvent(Client _client, string _json, List<byte[]> _attachments)
	{
		List<object> args = BestHTTP.JSON.Json.DecodeArray(_json, _attachments);
		if (args == null || args.Count == 0)
		{
			return;
		}
		while (args.Count < 5)
		{
			args.Add(null);
		}
		lock (m_lock)
		{
			Session session;
			switch (args[0] as string)
			{
				case "session":
					_client.Session = new Session { Id = NewId("session"), UserId = args[1] as string, Type = args[2] as string, Device = args[3] as string, Owner = _client };
					Emit(_client, "sessioninfo", new Dictionary<string, object> { { "id", _client.Session.Id }, { "socketId", _client.SocketId } });
					SendClientList(_client.Session.Type == "unity" ? null : _client);
					break;
				case "subscribe.query":
					Subscribe(_client, args[1] as string);
					break;
				case "frame":
					session = FindSession(args[3] as string);
					if (session != null && args[2] is byte[])
					{
						object[] frame = { args[1], Convert.ToBase64String((byte[])args[2]) };
						session.Frames.Add(frame);
						foreach (Client slave in session.Slaves)
						{
							Emit(slave, "frame", frame);
						}
					}
					break;
				case "replay":
					session = FindSession(args[1] as string);
					if (session != null)
					{
						foreach (object[] frame in session.Frames)
						{
							Emit(_client, "frame", frame);
						}
					}
					break;
				case "scene.set":
					session = FindSession(args[2] as string);
					if (session != null)
					{
						session.Scene = args[1] as string;
						foreach (Client slave in session.Slaves)
						{
							Emit(slave, "scene.sync", session.Scene);
						}
					}
					break;
				case "save.set":
					session = _client.Session;
					if (session != null && args[1] is byte[])
					{
						session.Save = (byte[])args[1];
						foreach (Client slave in session.Slaves)
						{
							Emit(slave, "save.sync", Convert.ToBase64String(session.Save));
						}
					}
					break;
				case "log":
					m_logs.Add(args[1] as string);
					break;
				case "exception":
					m_exceptions.Add(args[1] as string);
					break;
				case "screenshot.save":
					if (args[1] is byte[])
					{
						m_screenshots.Add((byte[])args[1]);
					}
					break;
			}
		}
	}

	void Subscribe(Client _slave, string _masterSocketId)
	{
		Client master = m_clients.Find(c => c.SocketId == _masterSocketId && c.Session != null);
		if (master == null)
		{
			Emit(_slave, "subscribe.response", "no session on socket " + _masterSocketId, false);
			return;
		}
		if (_slave.Following != null)
		{
			_slave.Following.Slaves.Remove(_slave);
		}
		_slave.Following = master.Session;
		master.Session.Slaves.Add(_slave);
		Emit(_slave, "subscribe.response", string.Empty, false);
		Emit(master, "subscribe.response", string.Empty, true, new Dictionary<string, object> { { "socketId", _slave.SocketId }, { "userId", _slave.Session != null ? _slave.Session.UserId : null } });
		if (master.Session.Scene != null)
		{
			Emit(_slave, "scene.sync", master.Session.Scene);
		}
		if (master.Session.Save != null)
		{
			Emit(_slave, "save.sync", Convert.ToBase64String(master.Session.Save));
		}
	}

	void Leave(Client _client)
	{
		lock (m_lock)
		{
			if (!m_clients.Remove(_client))
			{
				return;
			}
			_client.Outgoing.Writer.TryComplete();
			if (_client.Following != null)
			{
				_client.Following.Slaves.Remove(_client);
			}
			if (_client.Session != null)
			{
				foreach (Client slave in _client.Session.Slaves)
				{
					slave.Following = null;
					Emit(slave, "master.disconnect");
				}
				if (_client.Session.Type == "unity")
				{
					SendClientList(null);
				}
			}
		}
	}

	Session FindSession(string _id)
	{
		Client owner = m_clients.Find(c => c.Session != null && c.Session.Id == _id);
		return owner != null ? owner.Session : null;
	}

	// The list of the sessions one can follow, to one socket, or to every socket (null) when it changed.
	void SendClientList(Client _to)
	{
		List<object> clients = new List<object>();
		foreach (Client client in m_clients)
		{
			if (client.Session != null && client.Session.Type == "unity")
			{
				clients.Add(new Dictionary<string, object>
				{
					{ "socketId", client.SocketId },
					{ "sessionId", client.Session.Id },
					{ "userId", client.Session.UserId },
					{ "friendlyUserName", client.Session.UserId + " (" + client.Session.Device + ")" }
				});
			}
		}
		foreach (Client client in m_clients)
		{
			if (_to == null || _to == client)
			{
				Emit(client, "clientlist.response", new Dictionary<string, object> { { "1", clients } });
			}
		}
	}

	void Emit(Client _client, string _eventName, params object[] _args)
	{
		List<object> values = new List<object> { _eventName };
		values.AddRange(_args);
		Send(_client, "42" + JsonSerializer.Serialize(values));
	}

	static void Send(Client _client, string _text)
	{
		_client.Outgoing.Writer.TryWrite(_text);
	}

	string NewId(string _prefix)
	{
		return _prefix + "-" + Interlocked.Increment(ref m_lastId);
	}
}
