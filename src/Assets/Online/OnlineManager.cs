/*
 * Links this app to a Socket.IO session server so that one device can stream its controller and
 * camera state and others can follow or replay it. setupNetworkConnection registers the socket
 * event handlers. On connect, the running mode decides how the client announces itself, and the
 * session, subscription and reconnect events move m_status between the ConnectionState values.
 * Each Update in Master mode copies GvrController input into the shared m_frameData and, once a
 * session is open, emits it as a packed binary frame. In the other modes, Update takes one frame
 * queued by OnFrame and unpacks it into m_frameData, which the Gvr* accessors then read.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using BestHTTP.SocketIO;
using System.Collections.Generic;

/// <summary>
/// Start fetches MainThreadDelegate with GetComponent, and this attribute makes Unity add one when
/// the component is attached, so that lookup finds a component.
/// </summary>
[RequireComponent(typeof(MainThreadDelegate))]
public class OnlineManager : MonoBehaviour
{
	public delegate void NotifyClientReadyCB();

	/// <summary>
	/// These are the keys read from client-list entries and from the session info dictionary; they
	/// must match the field names the server sends.
	/// </summary>
	const string str_SocketId = "socketId";
	const string str_SessionId = "sessionId";
	const string str_UserId = "userId";
	const string str_FriendlyUserName = "friendlyUserName";

	/// <summary>
	/// Rebuilt from scratch on every clientlist.response, and null until the first one arrives.
	/// </summary>
	NetworkClient[] m_clients;
	public NetworkClient[] getClientsInfo()
	{
		return m_clients;
	}

	/// <summary>
	/// A multicast delegate: OnClientListResponse fires each of its targets separately after it
	/// rebuilds m_clients.
	/// </summary>
	protected MainThreadDelegate.Func m_notifyClientReadyCB;
	void retrieveClientAndSessions()
	{
	}
	/// <summary>
	/// Standard delegate combination: adding the same callback twice makes it fire twice, and each
	/// remove takes off one occurrence.
	/// </summary>
	public void addNotifyClientReadyCB(MainThreadDelegate.Func _cb)
	{
		m_notifyClientReadyCB += _cb;
	}
	public void removeNotifyClientReadyCB(MainThreadDelegate.Func _cb)
	{
		m_notifyClientReadyCB -= _cb;
	}

	/// <summary>
	/// The payload's first argument is a dictionary whose key "1" holds the client list. Two passes
	/// keep the array exactly sized. The first pass counts the entries that are dictionaries with
	/// at least three keys, and the second pass fills them. For example, the list [dict with 4
	/// keys, a string, dict with 2 keys] gives a count of 1, so the array has one slot, filled from
	/// the first entry.
	/// </summary>
	private void OnClientListResponse(Socket _socket, Packet packet, params object[] args)
	{
		Dictionary<string, object> outter = args[0] as Dictionary<string, object>;

		object o = outter["1"];
		List<object> clientsData = outter["1"] as List<object>;
		int usefulClientCount = 0;

		if (clientsData.Count > 0)
		{
			foreach (object o1 in clientsData)
			{
				Debug.Log(Time.realtimeSinceStartup.ToString() + " " + o1.GetType().FullName);

				if (typeof(System.Collections.IDictionary).IsAssignableFrom(o1.GetType()))
				{
					System.Collections.IDictionary idic = (System.Collections.IDictionary)o1;

					if (idic.Count >= 3)
					{
						usefulClientCount++;
					}
				}
			}
		}
		m_clients = new NetworkClient[usefulClientCount];
		int clientIndex = 0;
		if (clientsData.Count > 0)
		{
			foreach (object o1 in clientsData)
			{
				Debug.Log(Time.realtimeSinceStartup.ToString() + " " + o1.GetType().FullName);

				if (typeof(System.Collections.IDictionary).IsAssignableFrom(o1.GetType()))
				{
					System.Collections.IDictionary idic = (System.Collections.IDictionary)o1;

					// This must be the same test as in the counting pass; otherwise clientIndex
					// could run past the end of m_clients.
					if (idic.Count >= 3)
					{
						// The "as string" casts give null for any value that is not a string, so a
						// client can end up with null ids rather than the call failing.
						string sessionId = idic[str_SessionId] as string;
						string userId = idic[str_UserId] as string;
						string socketId = idic[str_SocketId] as string;
						string friendlyUserName = idic[str_FriendlyUserName] as string;

						m_clients[clientIndex] = new NetworkClient();
						m_clients[clientIndex].ClientId = userId;
						m_clients[clientIndex].Nickname = friendlyUserName;
						m_clients[clientIndex].Comments = "comment 1";
						m_clients[clientIndex].SocketId = socketId;
						m_clients[clientIndex].setUniqueSession(sessionId);
						++clientIndex;
					}

				}
			}
		}

		// Each listener is dispatched on its own through MainThreadDelegate.Call. This happens
		// even when no entry qualified and m_clients is empty.
		if (m_notifyClientReadyCB != null)
		{
			foreach (MainThreadDelegate.Func del in m_notifyClientReadyCB.GetInvocationList())
			{
				MainThreadDelegate.Call(del);
			}
		}
	}

	/// <summary>
	/// Transitions: OnConnected sets Connected, OnSessionInfo sets SessionOpened, connectToSession
	/// sets WaitingForSubscribeResponse, and OnSubscribeResponse sets SubscriptionFailed or
	/// SubscribedAsSlave. The disconnect, reconnecting and master.disconnect events all return to
	/// Disconnected.
	/// </summary>
	public enum ConnectionState
	{
		Disconnected,
		Connected,
		SessionOpened,
		WaitingForSubscribeResponse,
		SubscriptionFailed,
		SubscribedAsSlave // only set as slave as a client may be master
	}

	/// <summary>
	/// Plain data holder for one client from the server's list, together with the sessions attached
	/// to it.
	/// </summary>
	public class NetworkClient
	{
		private string m_clientId;
		private string m_nickname;
		private string m_comment;
		private string m_socketId;

		public class NetworkSession
		{
			private string m_sessionId;
			private string m_nickname;
			private string m_comment;
			private string m_scene;
			private System.DateTime m_date;

			public string SessionId
			{
				get { return m_sessionId; }
				set { m_sessionId = value; }
			}

			public string Nickname
			{
				get { return m_nickname; }
				set { m_nickname = value; }
			}
			public string Comments
			{
				get { return m_comment; }
				set { m_comment = value; }
			}

			public string Scene
			{
				get { return m_scene; }
				set { m_scene = value; }
			}
		}

		/// <summary>
		/// Null until setUniqueSession or retrieveSessions runs, so getSessionsInfo can return
		/// null.
		/// </summary>
		private NetworkSession[] m_sessions;

		public NetworkClient()
		{
		}

		/// <summary>
		/// Replaces any earlier session array with a single entry carrying the server's session id
		/// and fixed nickname and comment text.
		/// </summary>
		public void setUniqueSession(string sessionId)
		{
			m_sessions = new NetworkSession[1];
			m_sessions[0] = new NetworkSession();
			m_sessions[0].SessionId = sessionId;
			m_sessions[0].Nickname = "nickname";
			m_sessions[0].Comments = "comment";
		}
		/// <summary>
		/// Replaces the array with two sessions built from literal strings, not from server data.
		/// </summary>
		public void retrieveSessions()
		{
			m_sessions = new NetworkSession[2];
			m_sessions[0] = new NetworkSession();
			m_sessions[0].SessionId = "SesssionId - Session 1";
			m_sessions[0].Nickname = "nickname 1";
			m_sessions[0].Comments = "comment 1";

			m_sessions[1] = new NetworkSession();
			m_sessions[1].SessionId = "SesssionId - Session 2";
			m_sessions[1].Nickname = "nickname 2";
			m_sessions[1].Comments = "comment 2";
		}

		public NetworkSession[] getSessionsInfo()
		{
			return m_sessions;
		}

		public string ClientId
		{
			get { return m_clientId; }
			set { m_clientId = value; }
		}
		public string Nickname
		{
			get { return m_nickname; }
			set { m_nickname = value; }
		}
		public string Comments
		{
			get { return m_comment; }
			set { m_comment = value; }
		}
		public string SocketId
		{
			get { return m_socketId; }
			set { m_socketId = value; }
		}

	};

	/// <summary>
	/// Asks the server to subscribe this client to the target client's socket. The second argument
	/// is this client's own socket id, which OnSessionInfo stores. The answer arrives later in
	/// OnSubscribeResponse, and until then the status reads WaitingForSubscribeResponse.
	/// </summary>
	public void connectToSession(NetworkClient _client, NetworkClient.NetworkSession _session)
	{
		socket.Emit("subscribe.query",_client.SocketId,m_socketId);

		m_status = ConnectionState.WaitingForSubscribeResponse;
	}
	public void replaySession(NetworkClient _client, NetworkClient.NetworkSession _session)
	{
		// not live: the session server sends back the frames the session's master streamed
		m_runningMode = RunningMode.SlaveAsynchronous;
		m_status = ConnectionState.SubscribedAsSlave;
		// Clearing the queue stops frames left over from earlier traffic from playing before the
		// replay. The status is set before any frame arrives, so isAsynchronousSlaveReady is
		// already true while the queue is still empty.
		m_receivedFrames.Clear();
		socket.Emit("replay", _session.SessionId);
	}

	/// <summary>
	/// args[0] is an error string, where empty means success, and args[1] is a boxed bool saying
	/// whether this client became master. A null or non-string error is not equal to string.Empty,
	/// so it also counts as a failure. A successful master response leaves the status at
	/// WaitingForSubscribeResponse.
	/// </summary>
	private void OnSubscribeResponse(Socket _socket, Packet packet, params object[] args)
	{
		string err = args[0] as string;
		bool isMaster = (bool)args[1];

		if (err != string.Empty)
		{
			Debug.Log("OnSubscribeResponse  error : " + err);
			sendLogMessage(err);

			m_status = ConnectionState.SubscriptionFailed;
		}
		else if (!isMaster)
		{
			m_status = ConnectionState.SubscribedAsSlave;
		}
		if (isMaster)
		{
			Dictionary<string, object> responseData = args[2] as Dictionary<string, object>;
		}
	}

	/// <summary>
	/// args[1] is a Base64 string of one packed frame in the getBytes layout. Frames are only
	/// queued here, and Update applies one per call, so a burst of frames plays back over several
	/// updates rather than all at once.
	/// </summary>
	private void OnFrame(Socket _socket, Packet packet, params object[] args)
	{
		byte[] frame = System.Convert.FromBase64String(args[1] as string);
		m_receivedFrames.Enqueue(frame);
	}

	/// <summary>
	/// Master streams its own input. The two slave modes differ in the session type OnConnected
	/// announces and in which readiness check applies.
	/// </summary>
	public enum RunningMode
	{
		Uninitialized,
		Master,
		SlaveSynchronous,
		SlaveAsynchronous
	}

	/// <summary>
	/// m_manager owns the connection. The socket field stays null until OnConnected or
	/// OnSessionInfo stores it, and the send methods check for that null.
	/// </summary>
	private SocketManager m_manager;
	private Socket socket;
	// which instance
	private static OnlineManager s_Instance;
	// hack for adding functions into main thread
	private MainThreadDelegate m_mainThreadDelegate;
	// received frames
	private Queue<byte[]> m_receivedFrames;
	// frame received boolean
	private bool m_frameReceived = false;
	// Toolbox boolean to keep track of what laser goes with which hand
	private int m_toolboxOpened = 0;
	/// <summary>
	/// Static, so only the first socket error of the whole run is written as a warning; every error
	/// is still passed to sendException.
	/// </summary>
	static bool s_errorLogged = false;
	/// <summary>
	/// Unlike Instance, this never finds or creates a manager; it only reports whether one has been
	/// registered.
	/// </summary>
	public static bool exists
	{
		get { return s_Instance != null; }
	}
	// make sure there's an instance otherwise create one
	public static OnlineManager Instance
	{
		// First looks for a manager already in the scene. If there is none, it creates one on a
		// new GameObject that survives scene loads. The result is also handed to GVRProxy. A
		// manager created here has m_startRunningMode at Uninitialized, so its Start opens no link
		// until setupNetworkConnection is called.
		get
		{
			if (s_Instance == null)
			{
				// Instance requiring the object from our scene.
				s_Instance = FindObjectOfType(typeof(OnlineManager)) as OnlineManager;
				if (s_Instance == null)
				{
					GameObject go = new GameObject("OnlineManager");
					s_Instance = go.AddComponent<OnlineManager>();
					DontDestroyOnLoad(s_Instance.gameObject);
				}
				GVRProxy.onlineMgr = s_Instance;
			}
			return s_Instance;
		}
	}
	private RunningMode m_runningMode;
	private ConnectionState m_status = ConnectionState.Disconnected;
	// the running mode the scene starts the link in (Uninitialized: no link)
	[SerializeField]
	private RunningMode m_startRunningMode = RunningMode.Uninitialized;

	/// <summary>
	/// Checks only the running mode, not the connection state, so this is true even before the
	/// socket connects.
	/// </summary>
	public bool isMasterReady()
	{
		if (m_runningMode == RunningMode.Master)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Needs both the mode and a confirmed subscription, which OnSubscribeResponse or replaySession
	/// sets.
	/// </summary>
	public bool isSynchronousSlaveReady()
	{
		if (m_runningMode == RunningMode.SlaveSynchronous && m_status == ConnectionState.SubscribedAsSlave)
		{
			return true;
		}

		return false;
	}

	public bool isAsynchronousSlaveReady()
	{
		if (m_runningMode == RunningMode.SlaveAsynchronous && m_status == ConnectionState.SubscribedAsSlave)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Reports the requested mode only; the link may not be connected yet.
	/// </summary>
	public bool isSlaveModeRequested()
	{
		if (
			m_runningMode == RunningMode.SlaveSynchronous  ||
			m_runningMode == RunningMode.SlaveAsynchronous
			)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Update sets this flag when it applies a queued frame. It stays true until frameReceivedClear
	/// is called, so a consumer that never clears it sees every later Update as having a frame.
	/// </summary>
	public bool frameReceived()
	{
		return m_frameReceived;
	}
	// clear the bool after processing the data
	public void frameReceivedClear()
	{
		m_frameReceived = false;
	}
	// easy to use access GVR info methods
	public Quaternion GvrOrientation()
	{
		// These accessors read m_frameData, which Start creates, so they need Start to have run.
		// Stored Serializable types convert implicitly to Unity types on return.
		return m_frameData.m_gvrOrientation;
	}
	public bool GvrIsTouching()
	{
		return m_frameData.m_gvrControllerState.IsTouching;
	}
	public bool GvrTouchDown()
	{
		return m_frameData.m_gvrControllerState.TouchDown;
	}
	public bool GvrTouchUp()
	{
		return m_frameData.m_gvrControllerState.TouchUp;
	}
	public Vector2 GvrTouchPos()
	{
		return m_frameData.m_gvrTouchPos;
	}
	public bool GvrClickButton()
	{
		return m_frameData.m_gvrControllerState.ClickButton;
	}
	public bool GvrClickButtonDown()
	{
		return m_frameData.m_gvrControllerState.ClickButtonDown;
	}
	public bool GvrClickButtonUp()
	{
		return m_frameData.m_gvrControllerState.ClickButtonUp;
	}
	public bool GvrAppButton()
	{
		return m_frameData.m_gvrControllerState.AppButton;
	}
	public bool GvrAppButtonDown()
	{
		return m_frameData.m_gvrControllerState.AppButtonDown;
	}
	public bool GvrAppButtonUp()
	{
		return m_frameData.m_gvrControllerState.AppButtonUp;
	}
	public bool GvrRecentering()
	{
		return m_frameData.m_gvrControllerState.Recentering;
	}
	public bool GvrRecentered()
	{
		return m_frameData.m_gvrControllerState.Recentered;
	}
	// not specifically needed but included for completeness
	public Quaternion CameraOrientation()
	{
		return m_frameData.m_cameraRotation;
	}
	public Vector3 CameraPosition()
	{
		return m_frameData.m_cameraPosition;
	}

	/// <summary>
	/// Round-trips the binary format: it sets a few fields, packs them, resets them, then unpacks
	/// the stream. After the call, m_frameData holds the packed test values except for the two
	/// flags cleared at the end.
	/// </summary>
	private void UnitTest()
	{
		m_frameData.m_gvrControllerState.data = 0;
		m_frameData.m_gvrControllerState.Recentered = true;
		m_frameData.m_gvrControllerState.ClickButtonUp = true;
		Quaternion testOrientation = new Quaternion(1f, 2f, 3f, 666f);
		m_frameData.m_gvrAcceleration = new Vector3(42f, 666f, 0f);
		m_frameData.m_gvrOrientation = testOrientation;
		byte[] testStream = getVRInputStream();
		m_frameData.m_gvrAcceleration = new Vector3(0f, 0f, 0f);
		m_frameData.m_gvrControllerState.data = 0;
		m_frameData.m_gvrOrientation = Quaternion.identity;
		setVRInputFromStream(testStream);
		m_frameData.m_gvrControllerState.Recentered = false;
		m_frameData.m_gvrControllerState.ClickButtonUp = false;
	}

	// struct to hold GVR controller state
	[System.Serializable]
	public struct GVRControllerState
	{
		/// <summary>
		/// The controller flags packed one per bit, bits 0 to 10. For example, TouchDown together
		/// with ClickButton gives 1 + 8 = 9.
		/// </summary>
		public uint data;

		private static uint mask0 = 1u << 0; // TouchDown
		private static uint mask1 = 1u << 1; // TouchUp
		private static uint mask2 = 1u << 2; // Recentering
		private static uint mask3 = 1u << 3; // ClickButton
		private static uint mask4 = 1u << 4; // ClickButtonDown
		private static uint mask5 = 1u << 5; // ClickButtonUp
		private static uint mask6 = 1u << 6; // AppButton
		private static uint mask7 = 1u << 7; // AppButtonDown
		private static uint mask8 = 1u << 8; // AppButtonUp
		private static uint mask9 = 1u << 9; // Recentered
		private static uint mask10 = 1u << 10; // IsTouching
		private static uint mask11 = 1u << 11;
		private static uint mask12 = 1u << 12;

		public bool TouchDown
		{
			// Convert.ToBoolean is true for any nonzero value, so shifting the masked bit down is
			// not needed for correctness here.
			get { return System.Convert.ToBoolean(data & mask0); }
			set { data = ((data & ~mask0) | (System.Convert.ToUInt32(value) & mask0)); }
		}
		public bool TouchUp
		{
			get { return System.Convert.ToBoolean((data & mask1) >> 1); }
			// The setter clears the bit, then ORs in the new value. Shift binds tighter than &, so
			// the bool is shifted into place before masking. Setting TouchUp on data 9 gives (9 &
			// ~2) | (1 << 1 & 2) = 11.
			set { data = ((data & ~mask1) | (System.Convert.ToUInt32(value) << 1 & mask1)); }
		}
		public bool Recentering
		{
			get { return System.Convert.ToBoolean((data & mask2) >> 2); }
			set { data = ((data & ~mask2) | (System.Convert.ToUInt32(value) << 2 & mask2)); }
		}
		public bool ClickButton
		{
			get { return System.Convert.ToBoolean((data & mask3) >> 3); }
			set { data = ((data & ~mask3) | (System.Convert.ToUInt32(value) << 3 & mask3)); }
		}
		public bool ClickButtonDown
		{
			get { return System.Convert.ToBoolean((data & mask4) >> 4); }
			set { data = ((data & ~mask4) | (System.Convert.ToUInt32(value) << 4 & mask4)); }
		}
		public bool ClickButtonUp
		{
			get { return System.Convert.ToBoolean((data & mask5) >> 5); }
			set { data = ((data & ~mask5) | (System.Convert.ToUInt32(value) << 5 & mask5)); }
		}
		public bool AppButton
		{
			get { return System.Convert.ToBoolean((data & mask6) >> 6); }
			set { data = ((data & ~mask6) | (System.Convert.ToUInt32(value) << 6 & mask6)); }
		}
		public bool AppButtonDown
		{
			get { return System.Convert.ToBoolean((data & mask7) >> 7); }
			set { data = ((data & ~mask7) | (System.Convert.ToUInt32(value) << 7 & mask7)); }
		}
		public bool AppButtonUp
		{
			get { return System.Convert.ToBoolean((data & mask8) >> 8); }
			set { data = ((data & ~mask8) | (System.Convert.ToUInt32(value) << 8 & mask8)); }
		}
		public bool Recentered
		{
			get { return System.Convert.ToBoolean((data & mask9) >> 9); }
			set { data = ((data & ~mask9) | (System.Convert.ToUInt32(value) << 9 & mask9)); }
		}
		/// <summary>
		/// Bit 10; recordRemoteStates writes it along with the other ten flags.
		/// </summary>
		public bool IsTouching//Are you currently touching the touchpad
		{
			get { return System.Convert.ToBoolean((data & mask10) >> 10); }
			set { data = ((data & ~mask10) | (System.Convert.ToUInt32(value) << 10 & mask10)); }
		}
	}
	// serializable struct for Vector2
	[System.Serializable]
	public struct SerializableVector2
	{
		public float x;
		public float y;

		public SerializableVector2(float rX, float rY)
		{
			x = rX;
			y = rY;
		}
		public override string ToString()
		{
			return string.Format("[{0}, {1}]", x, y);
		}
		public static implicit operator Vector2(SerializableVector2 rValue)
		{
			return new Vector2(rValue.x, rValue.y);
		}
		public static implicit operator SerializableVector2(Vector2 rValue)
		{
			return new SerializableVector2(rValue.x, rValue.y);
		}
	}
	// serializable struct for Vector3
	[System.Serializable]
	public struct SerializableVector3
	{
		public float x;
		public float y;
		public float z;

		public SerializableVector3(float rX, float rY, float rZ)
		{
			x = rX;
			y = rY;
			z = rZ;
		}
		public override string ToString()
		{
			return string.Format("[{0}, {1}, {2}]", x, y, z);
		}
		public static implicit operator Vector3(SerializableVector3 rValue)
		{
			return new Vector3(rValue.x, rValue.y, rValue.z);
		}
		public static implicit operator SerializableVector3(Vector3 rValue)
		{
			return new SerializableVector3(rValue.x, rValue.y, rValue.z);
		}
	}
	// serializable struct for Quaternion
	[System.Serializable]
	public struct SerializableQuaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public SerializableQuaternion(float rX, float rY, float rZ, float rW)
		{
			x = rX;
			y = rY;
			z = rZ;
			w = rW;
		}
		public override string ToString()
		{
			return string.Format("[{0}, {1}, {2}, {3}]", x, y, z, w);
		}
		public static implicit operator Quaternion(SerializableQuaternion rValue)
		{
			return new Quaternion(rValue.x, rValue.y, rValue.z, rValue.w);
		}
		public static implicit operator SerializableQuaternion(Quaternion rValue)
		{
			return new SerializableQuaternion(rValue.x, rValue.y, rValue.z, rValue.w);
		}
	}
	// consistent struct to pass all GVR data
	[System.Serializable]
	public class OnlineFrameData
	{
		// general timing
		public uint m_frameCounter;
		// controller buttons and touch state
		public GVRControllerState m_gvrControllerState;
		// orientation 
		public SerializableQuaternion m_gvrOrientation;
		// gyroscope
		public SerializableVector3 m_gvrGyroscope;
		// acceleration
		public SerializableVector3 m_gvrAcceleration;
		// touch position
		public SerializableVector2 m_gvrTouchPos;
		// camera Orientation
		public SerializableQuaternion m_cameraRotation;
		// camera Position
		public SerializableVector3 m_cameraPosition;

		/// <summary>
		/// Every other field defaults to zero, including the two quaternions, so a fresh frame's
		/// rotations are all zeros until written.
		/// </summary>
		public OnlineFrameData()
		{
			m_gvrControllerState = new GVRControllerState();
			m_gvrControllerState.data = 0;
		}

		// get a byte stream representation of the frame data
		public byte[] getBytes()
		{
			// Packs the frame in a fixed order: uint counter (4 bytes), uint flags (4),
			// orientation (16), gyro (12), acceleration (12), touch x and y (8), camera rotation
			// (16), camera position (12), for 84 bytes in all. BinaryWriter writes these
			// little-endian, and setFromBytes must read fields in exactly this order.
			MemoryStream memStream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(memStream);

			writer.Write(m_frameCounter);
			writer.Write(m_gvrControllerState.data);
			writeQuaternion(writer, m_gvrOrientation);
			writeVector3(writer, m_gvrGyroscope);
			writeVector3(writer, m_gvrAcceleration);
			writer.Write(m_gvrTouchPos.x);
			writer.Write(m_gvrTouchPos.y);
			writeQuaternion(writer, m_cameraRotation);
			writeVector3(writer, m_cameraPosition);
			writer.Flush();

			byte[] dataStream = memStream.ToArray();

			return dataStream;
		}
		/// <summary>
		/// Builds a new object, then swaps it into _dest through ref. Code still holding the old
		/// object keeps the old values. A stream shorter than 84 bytes throws EndOfStreamException
		/// before the swap, leaving _dest unchanged, and any extra bytes are ignored.
		/// </summary>
		public static void setFromBytes(ref OnlineFrameData _dest, byte[] _dataStream)
		{
			MemoryStream memStream = new MemoryStream(_dataStream);
			BinaryReader reader = new BinaryReader(memStream);

			OnlineFrameData newData = new OnlineFrameData();
			newData.m_frameCounter = reader.ReadUInt32();
			newData.m_gvrControllerState.data = reader.ReadUInt32();
			newData.m_gvrOrientation = readQuaternion(reader);
			newData.m_gvrGyroscope = readVector3(reader);
			newData.m_gvrAcceleration = readVector3(reader);
			newData.m_gvrTouchPos = new SerializableVector2(reader.ReadSingle(), reader.ReadSingle());
			newData.m_cameraRotation = readQuaternion(reader);
			newData.m_cameraPosition = readVector3(reader);

			_dest = newData;
		}

		static void writeVector3(BinaryWriter _writer, SerializableVector3 _value)
		{
			_writer.Write(_value.x);
			_writer.Write(_value.y);
			_writer.Write(_value.z);
		}
		static void writeQuaternion(BinaryWriter _writer, SerializableQuaternion _value)
		{
			_writer.Write(_value.x);
			_writer.Write(_value.y);
			_writer.Write(_value.z);
			_writer.Write(_value.w);
		}
		static SerializableVector3 readVector3(BinaryReader _reader)
		{
			return new SerializableVector3(_reader.ReadSingle(), _reader.ReadSingle(), _reader.ReadSingle());
		}
		static SerializableQuaternion readQuaternion(BinaryReader _reader)
		{
			return new SerializableQuaternion(_reader.ReadSingle(), _reader.ReadSingle(), _reader.ReadSingle(), _reader.ReadSingle());
		}

		/// <summary>
		/// Writes 13 '$'-separated fields: the flags, four orientation components, bracketed gyro,
		/// acceleration and touch text, four camera rotation components, then bracketed camera
		/// position. The frame counter is not included.
		/// </summary>
		public string getString()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			// gvr controller
			sb.AppendFormat("{0}${1}${2}${3}${4}${5}${6}${7}${8}${9}${10}${11}${12}",
				m_gvrControllerState.data,
						m_gvrOrientation.x.ToString(),
				m_gvrOrientation.y.ToString(),
				m_gvrOrientation.z.ToString(),
				m_gvrOrientation.w.ToString(),
				m_gvrGyroscope.ToString(),
				m_gvrAcceleration.ToString(),
				m_gvrTouchPos.ToString(),
						m_cameraRotation.x.ToString(),
				m_cameraRotation.y.ToString(),
				m_cameraRotation.z.ToString(),
				m_cameraRotation.w.ToString(),
				m_cameraPosition.ToString());

			return sb.ToString();
		}
		/// <summary>
		/// Unlike setFromBytes, this overwrites fields in place. It needs at least 13 segments, in
		/// getString's order, and leaves m_frameCounter as it was.
		/// </summary>
		public void setFromString(string _data)
		{
			string[] segments = _data.Split('$');
			m_gvrControllerState.data = System.Convert.ToUInt32(segments[0]);
			m_gvrOrientation = getQuaternion(segments[1], segments[2], segments[3], segments[4]);
			m_gvrGyroscope = getVector3(segments[5]);
			m_gvrAcceleration = getVector3(segments[6]);
			m_gvrTouchPos = getVector2(segments[7]);

			m_cameraRotation = getQuaternion(segments[8], segments[9], segments[10], segments[11]);
			m_cameraPosition = getVector3(segments[12]);
		}
		public Vector2 getVector2(string rString)
		{
			// Drops the first and last characters, which are the brackets, then splits on commas.
			// "[1.5, 2]" becomes "1.5, 2" and then "1.5" and " 2"; float.Parse accepts the leading
			// space.
			string[] xyString = rString.Substring(1, rString.Length - 2).Split(',');
			float x = float.Parse(xyString[0]);
			float y = float.Parse(xyString[1]);

			Vector2 newV = new Vector2(x, y);

			return newV;
		}
		public float getFloat(string rString)
		{
			return float.Parse(rString);
		}
		public Vector3 getVector3(string rString)
		{
			string[] xyString = rString.Substring(1, rString.Length - 2).Split(',');
			float x = float.Parse(xyString[0]);
			float y = float.Parse(xyString[1]);
			float z = float.Parse(xyString[2]);

			Vector3 newV = new Vector3(x, y, z);

			return newV;
		}
		public Quaternion getQuaternion(string rStringX, string rStringY, string rStringZ, string rStringW)
		{
			float x = float.Parse(rStringX);
			float y = float.Parse(rStringY);
			float z = float.Parse(rStringZ);
			float w = float.Parse(rStringW);

			Quaternion newQ = new Quaternion(x, y, z, w);

			return newQ;
		}

	}

	/// <summary>
	/// Stores the mode, builds a SocketManager that connects on its own over WebSocket, and
	/// registers every handler on its socket. The device's unique id serves as both client id and
	/// initial session id, and OnSessionInfo later replaces the session id. Inventory hooks are
	/// only attached if GVRHalfHand already has an instance at this moment.
	/// </summary>
	public void setupNetworkConnection(RunningMode _runningMode)
	{
		const string str = "[Online] ";

		Debug.Log(str+Time.realtimeSinceStartup.ToString() +" setupNetworkConnection called with " + _runningMode.ToString());

		m_runningMode = _runningMode;

		SocketOptions opts = new SocketOptions();
		opts.AutoConnect = true;
		opts.ConnectWith = BestHTTP.SocketIO.Transports.TransportTypes.WebSocket;
		opts.Timeout = System.TimeSpan.FromMilliseconds(5000);
		// Reconnection never stops (int.MaxValue attempts), and waits between attempts are capped
		// at 100 ms.
		opts.ReconnectionDelayMax = System.TimeSpan.FromMilliseconds(100);
		opts.Reconnection = true;
		opts.ReconnectionAttempts = int.MaxValue;


		Debug.Log(str +Time.realtimeSinceStartup.ToString() +" Creating Online Manager");
		// The configured server URL must be an absolute URI, or the Uri constructor throws before
		// any handler is registered.
		m_manager = new SocketManager(new System.Uri(OnlineConfig.serverURL), opts);
		Debug.Log(str+Time.realtimeSinceStartup.ToString() +" Online Manager connecting to " + OnlineConfig.serverURL);

		// Set up the events

		// Login 
		m_manager.Socket.On("login", OnLogin);
		m_manager.Socket.On("sessioninfo", OnSessionInfo);

		m_manager.Socket.On("clientlist.response", OnClientListResponse);

		// Subscribe response
		m_manager.Socket.On("subscribe.response", OnSubscribeResponse);

		//VR Inputs
		m_manager.Socket.On("frame", OnFrame);

		// Registered with Once, so only the first connection reaches OnConnected this way; later
		// ones arrive through "reconnect", and OnReconnect forwards them.
		m_manager.Socket.Once("connect", OnConnected);
		m_manager.Socket.On("disconnect", OnDisconnected);
		m_manager.Socket.On("reconnect", OnReconnect);
		m_manager.Socket.On("reconnecting", OnReconnecting);
		m_manager.Socket.On("reconnect_attempt", OnReconnectAttempt);
		m_manager.Socket.On("reconnect_failed", OnReconnectFailed);
		m_manager.Socket.On("error", OnError);

		//Sync
		m_manager.Socket.On("scene.sync", OnSceneSync);
		m_manager.Socket.On("save.sync", OnSaveSync);

		// Master Controls
		m_manager.Socket.On("master.disconnect", OnMasterDisconnect);

		// Both ids start as the device id, so a Master frame emitted before session info arrives
		// would carry it.
		m_clientId = m_sessionId = SystemInfo.deviceUniqueIdentifier;

		Debug.Log(str+Time.realtimeSinceStartup.ToString() + " Waiting for Online Connection");

		if (GVRHalfHand.Instance)
		{
			Debug.Log(str+"setting OnInventoryOpen delegate in OnlineManager");
			GVRHalfHand.Instance.OnInventoryOpen += OnInventoryOpen;
			GVRHalfHand.Instance.OnInventoryClose += OnInventoryClose;
		}
		else
		{
			Debug.Log(str+ "GVRHalfHand.Instance is null OnInventoryOpen not set");
		}
	}

	/// <summary>
	/// Turns the error code into a message, logs a warning only for the first error of the run, and
	/// forwards each message through sendException. That method only emits while Connected or
	/// SubscribedAsSlave.
	/// </summary>
	private void OnError(Socket socket, Packet packet, params object[] args)
	{
		Error error = args[0] as Error;
		string msg = string.Empty;

		switch (error.Code)
		{
			case SocketIOErrors.User:
				msg = string.Format("[Online] Exception in an event handler! Error returned : {0}", error.Message);
				break;
			case SocketIOErrors.Internal:
				msg = string.Format("[Online] Internal error (SocketIOErrors) ! Error returned : {0}", error.Message);
				break;

			default:
				msg = string.Format("[Online] Server Error ! Error returned : {0}", error.Message);
				break;
		}

		if (!s_errorLogged)
		{
			Debug.LogWarning(msg);
			s_errorLogged = true;
		}

		sendException(msg);
	}

	private void OnReconnect(Socket socket, Packet packet, params object[] args)
	{
		Debug.Log("[Online] " + Time.realtimeSinceStartup.ToString() + " onReconnect");
		// Reusing OnConnected re-announces the session after each reconnect, since the "connect"
		// handler was registered with Once.
		OnConnected(socket, packet, args);
	}

	private void OnReconnecting(Socket socket, Packet packet, params object[] args)
	{
		Debug.Log("[Online] " + Time.realtimeSinceStartup.ToString() + " onReconnecting");
		m_status = ConnectionState.Disconnected;
	}
	private void OnReconnectAttempt(Socket socket, Packet packet, params object[] args)
	{
		Debug.Log("[Online] " + Time.realtimeSinceStartup.ToString() + " onReconnectAttempt");
		m_status = ConnectionState.Disconnected;
	}
	private void OnReconnectFailed(Socket socket, Packet packet, params object[] args)
	{
		Debug.Log("[Online] " + Time.realtimeSinceStartup.ToString() + " onReconnectFailed");
		m_status = ConnectionState.Disconnected;
	}
	/// <summary>
	/// The queue and frame data are created before setupNetworkConnection so that socket handlers
	/// and Update find them. A scene-placed manager with a start mode becomes the singleton only if
	/// none is registered yet, and then opens the link.
	/// </summary>
	void Start()
	{
		Debug.Log("[Online] " + Time.realtimeSinceStartup.ToString() + " OnlineManager started");
		m_receivedFrames = new Queue<byte[]>();
		m_runningMode = RunningMode.Uninitialized;
		// get functionality for when joining a session
		m_mainThreadDelegate = GetComponent<MainThreadDelegate>();
		// starting to frame count
		m_frameData = new OnlineFrameData();
		// Seeds Unity's global random generator with a fixed value, so random sequences repeat
		// from run to run.
		UnityEngine.Random.InitState(43);
		if (m_startRunningMode != RunningMode.Uninitialized)
		{
			// the scene's manager that starts the link is the instance (loadingManager sends the scenes through it)
			if (s_Instance == null)
			{
				s_Instance = this;
				GVRProxy.onlineMgr = this;
			}
			setupNetworkConnection(m_startRunningMode);
		}
	}

	private void OnLogin(Socket socket, Packet packet, params object[] args)
	{
	}
	//Wrote this just in case. we'll maybe need to do some sync for screenshot so I keep that now
	public void SaveScreenShot(byte[] _buffer)
	{
		sendLogMessage("save screenshot");

		// Sends only in the Connected state, so once session info moves the status to
		// SessionOpened, screenshots are no longer sent.
		if (socket != null && m_status == ConnectionState.Connected)
		{
			socket.Emit("screenshot.save", _buffer);
		}
	}

	/// <summary>
	/// Stores the server's session id and this client's socket id (used by connectToSession and by
	/// every emitted frame), then the socket. Setting SessionOpened is what lets LogVRInputs start
	/// streaming in Master mode.
	/// </summary>
	private void OnSessionInfo(Socket _socket, Packet packet, params object[] args)
	{
		m_status = ConnectionState.SessionOpened;

		Dictionary<string, object> data = args[0] as Dictionary<string, object>;
		m_sessionId = data["id"] as string;
		m_socketId = data[str_SocketId] as string;

		Debug.Log("[Online] " + Time.realtimeSinceStartup.ToString() + " SessionInfo received");

		retrieveClientAndSessions();

		socket = _socket;
	}

	private void OnSceneSync(Socket _socket, Packet packet, params object[] args)
	{
		string sceneName = args[0] as string;
		sendLogMessage("OnSceneSync received " + sceneName);
		Debug.Log("[Online] " + Time.realtimeSinceStartup.ToString() + " OnSceneSync received");

		// "transitionMap" is skipped, and a scene is only loaded when it differs from the current
		// one, so repeated syncs do not reload it.
		if (sceneName == "transitionMap")
		{
			return;
		}
		if (loadingManager.Instance.GetCurrentScene() != sceneName)
		{
			loadingManager.Instance.LoadScene(sceneName, true);
		}

	}

	private void OnSaveSync(Socket _socket, Packet packet, params object[] args)
	{
		sendLogMessage("OnSaveSync received");
		Debug.Log("[Online] " + Time.realtimeSinceStartup.ToString() + " OnSaveSync received");

	}

	/// <summary>
	/// ShowNetworkUI only acts in slave modes, so a master receiving this changes status but shows
	/// no UI.
	/// </summary>
	private void OnMasterDisconnect(Socket _socket, Packet packet, params object[] args)
	{
		m_status = ConnectionState.Disconnected;

		sendLogMessage("OnMasterDisconnect received");

		Debug.Log("[Online] " + Time.realtimeSinceStartup.ToString() + " ShowNetworkUI - OnMasterDisconnect received");

		ShowNetworkUI();
	}

	private void OnConnected(Socket _socket, Packet packet, params object[] args)
	{
		Debug.Log("[Online] "+ Time.realtimeSinceStartup.ToString() + " OnConnected received");
		m_status = ConnectionState.Connected;
		socket = _socket;

		// The session type and device text sent depend on the mode; Uninitialized matches no case
		// and announces nothing.
		switch (m_runningMode)
		{
			case RunningMode.Master:
				socket.Emit("session", m_clientId, "unity", UnityEngine.VR.VRDevice.model);
				break;
			case RunningMode.SlaveSynchronous:
				socket.Emit("session", m_clientId,"unity_slave", "pc");
				break;
			case RunningMode.SlaveAsynchronous:
				socket.Emit("session", m_clientId, "unity", "pc");
				break;
		}
	}

	private void OnDisconnected(Socket _socket, Packet packet, params object[] args)
	{
		m_status = ConnectionState.Disconnected;
	}

	private void sendTestMessage()
	{
		if (socket != null && m_status == ConnectionState.Connected)
		{
			// Send an event with strongly typed arguments
			string testMessage = "Un message " + m_frameData.m_frameCounter;

			socket.Emit("log", testMessage, m_clientId);
		}
	}

	/// <summary>
	/// Only sent while Connected or SubscribedAsSlave; in the SessionOpened or
	/// WaitingForSubscribeResponse states the message is dropped without notice.
	/// </summary>
	public void sendLogMessage(string _logString)
	{
		if (socket != null)
		{
			if (m_status == ConnectionState.Connected || m_status == ConnectionState.SubscribedAsSlave)
			{
				socket.Emit("log", _logString, m_clientId);
			}
		}
	}

	public void sendException(string _exceptionString)
	{
		if (socket != null)
		{
			if (m_status == ConnectionState.Connected || m_status == ConnectionState.SubscribedAsSlave)
			{
				socket.Emit("exception", _exceptionString, m_clientId);
			}
		}
	}

	/// <summary>
	/// The one frame shared by all paths: record* methods write it in Master mode,
	/// setVRInputFromStream replaces it in slave modes, and the Gvr* and Camera* accessors read it.
	/// </summary>
	private OnlineFrameData m_frameData;
	// set inventory opened
	void OnInventoryOpen()
	{
		m_toolboxOpened = 1;
		Debug.Log("[Online] OnInventoryOpen");
	}
 	// set inventory closed
	void OnInventoryClose()
	{
		m_toolboxOpened = 0;
		Debug.Log("[Online] OnInventoryClose");
	}

	string m_currentScene;
	string m_clientId;
	string m_sessionId;
	string m_socketId;
	float timer;


	/// <summary>
	/// Uninitialized returns early, before touching the queue. Master records then sends in the
	/// same call, so each emitted frame holds that update's input. Other modes apply at most one
	/// queued frame per update.
	/// </summary>
	void Update()
	{
		if (m_runningMode == RunningMode.Uninitialized)
		{
			return;
		}

		if (m_status == ConnectionState.SessionOpened)
		{
		}

		if (m_runningMode == RunningMode.Master)
		{
			recordRemoteInputs(GvrController.Orientation, GvrController.Gyro, GvrController.Accel, GvrController.TouchPos);
			recordRemoteStates(GvrController.IsTouching, GvrController.TouchDown, GvrController.TouchUp, GvrController.Recentering, GvrController.Recentered,
				GvrController.ClickButton, GvrController.ClickButtonDown, GvrController.ClickButtonUp, GvrController.AppButton, GvrController.AppButtonDown, GvrController.AppButtonUp);
		}
		else if (m_receivedFrames.Count > 0)
		{
			setVRInputFromStream(m_receivedFrames.Dequeue());
			m_frameReceived = true;
		}

		LogVRInputs();
	}

	/// <summary>
	/// Writes to System.Console, not Unity's Debug log.
	/// </summary>
	public void Log(string format, params object[] list)
	{
		string logstr = string.Empty;
		logstr = string.Format(format, list);
		System.Console.WriteLine(logstr);
	}

	/// <summary>
	/// Sent only while SessionOpened; in any other state the scene name is dropped.
	/// </summary>
	public void setScene(string _sceneName)
	{
		if (socket != null && m_status == ConnectionState.SessionOpened)
		{
			socket.Emit("scene.set", _sceneName, m_sessionId);
		}
	}

	public void setSave(byte[] _buffer)
	{
		sendLogMessage("calling save.set");

		if (socket != null && m_status == ConnectionState.SessionOpened)
		{
			socket.Emit("save.set", _buffer);
		}
	}

	/// <summary>
	/// Each argument converts implicitly to its Serializable counterpart on assignment.
	/// </summary>
	public void recordRemoteInputs(Quaternion _orientation, Vector3 _gyroscope, Vector3 _acceleration, Vector2 _touchPos)
	{
		m_frameData.m_gvrOrientation = _orientation;
		m_frameData.m_gvrGyroscope = _gyroscope;
		m_frameData.m_gvrAcceleration = _acceleration;
		m_frameData.m_gvrTouchPos = _touchPos;
	}
	public void getRemoteInputs(ref Quaternion _orientation, ref Vector3 _gyroscope, ref Vector3 _acceleration, ref Vector2 _touchPos)
	{

		_orientation = m_frameData.m_gvrOrientation;
		_gyroscope = m_frameData.m_gvrGyroscope;
		_acceleration = m_frameData.m_gvrAcceleration;
		_touchPos = m_frameData.m_gvrTouchPos;
	}
	/// <summary>
	/// All eleven flag bits are rewritten on every call, so no bit from the previous frame carries
	/// over.
	/// </summary>
	public void recordRemoteStates(bool _isTouching, bool _touchDown, bool _touchUp, bool _recentering, bool _recentered,
		bool _clickButton, bool _clickButtonDown, bool _clickButtonUp, bool _appButton, bool _appButtonDown, bool _appButtonUp)
	{
		m_frameData.m_gvrControllerState.IsTouching = _isTouching;
		m_frameData.m_gvrControllerState.TouchDown = _touchDown;
		m_frameData.m_gvrControllerState.TouchUp = _touchUp;
		m_frameData.m_gvrControllerState.Recentering = _recentering;
		m_frameData.m_gvrControllerState.Recentered = _recentered;
		m_frameData.m_gvrControllerState.ClickButton = _clickButton;
		m_frameData.m_gvrControllerState.ClickButtonDown = _clickButtonDown;
		m_frameData.m_gvrControllerState.ClickButtonUp = _clickButtonUp;
		m_frameData.m_gvrControllerState.AppButton = _appButton;
		m_frameData.m_gvrControllerState.AppButtonDown = _appButtonDown;
		m_frameData.m_gvrControllerState.AppButtonUp = _appButtonUp;
	}
	/// <summary>
	/// Update does not call this, so camera fields only change when other code records them.
	/// </summary>
	public void recordCameraState(Quaternion _rotation, Vector3 _position)
	{
		m_frameData.m_cameraRotation = _rotation;
		m_frameData.m_cameraPosition = _position;
	}

	byte[] getVRInputStream()
	{
		return m_frameData.getBytes();
	}
	string getVRInputLogString()
	{
		return m_frameData.getString();
	}
	private void setVRInputFromLogString(string _vrInputLog)
	{
		m_frameData.setFromString(_vrInputLog);
	}
	/// <summary>
	/// Replaces m_frameData with a new object, so callers must not keep a reference to the old one
	/// expecting updates.
	/// </summary>
	void setVRInputFromStream(byte[] _vrInputLog)
	{
		OnlineFrameData.setFromBytes(ref m_frameData, _vrInputLog);
	}
	// Logging irrespective of 30,60,120Hz
	double lastTick = 0;
	public void LogVRInputs()
	{
		// SessionOpened is set only by OnSessionInfo, which also stores the socket, so the socket
		// is non-null here. The counter is incremented before sending, so the first frame emitted
		// is number 1.
		if (m_runningMode == RunningMode.Master && m_status == ConnectionState.SessionOpened)
		{
			lastTick = Time.time;
			m_frameData.m_frameCounter++;

			socket.Emit("frame", m_frameData.m_frameCounter,getVRInputStream(),m_sessionId, true);
		}
	}

	public void HideNetworkUI()
	{
		UINetworkCanvas uiNetworkCanvas = GameObject.FindObjectOfType<UINetworkCanvas>();
		if (uiNetworkCanvas != null)
		{
			uiNetworkCanvas.gameObject.GetComponent<Canvas>().enabled = false;
			Debug.Log("[Online] " + Time.realtimeSinceStartup.ToString() + " ShowNetworkUI - HIDDEN ");
		}
	}
	/// <summary>
	/// Only slave modes act. The canvas is shown and refreshed unless the synchronous slave check
	/// passes, so an asynchronous slave that is subscribed still gets it shown.
	/// </summary>
	public void ShowNetworkUI()
	{
		if (isSlaveModeRequested())
		{
			Debug.Log(""+Time.realtimeSinceStartup.ToString() + " ShowNetworkUI - status is " + m_status);
			if (!isSynchronousSlaveReady())
			{
				UINetworkCanvas uiNetworkCanvas = GameObject.FindObjectOfType<UINetworkCanvas>();
				if (uiNetworkCanvas != null)
				{
					uiNetworkCanvas.gameObject.GetComponent<Canvas>().enabled = true;
					uiNetworkCanvas.refresh();
					Debug.Log("[Online] " + Time.realtimeSinceStartup.ToString() + " ShowNetworkUI - SHOWN ");
				}
			}
			else
			{
				UINetworkCanvas uiNetworkCanvas = GameObject.FindObjectOfType<UINetworkCanvas>();
				if (uiNetworkCanvas != null)
				{
					uiNetworkCanvas.gameObject.GetComponent<Canvas>().enabled = false;
					Debug.Log("[Online] " + Time.realtimeSinceStartup.ToString() + " ShowNetworkUI - HIDDEN ");
				}
			}
		}
	}
}
