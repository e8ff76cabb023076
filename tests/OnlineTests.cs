using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Online: OnlineManager's link to the session server (the stand-in of stubs/SessionServer, started here on a free
// loopback port that OnlineConfig.serverURL points at), the slave's network canvas, the log upload. Master and slave
// run in this one process, on one controller stand-in.
public class OnlineTests : IDisposable
{
	/// <summary>
	/// One server per test: started in the constructor, stopped in Dispose, which xUnit calls after
	/// each fact.
	/// </summary>
	readonly SessionServer m_server;

	public OnlineTests()
	{
		TestGame.Reset();
		m_server = SessionServer.Start();
		// Set before any OnlineManager is created, so every manager in the test connects to this
		// server.
		OnlineConfig.serverURL = m_server.Url;
	}

	public void Dispose()
	{
		// The game is reset first, so its managers go away while the server they talk to is still
		// up.
		TestGame.Reset();
		m_server.Dispose();
	}

	/// <summary>
	/// The 0.1 degree tolerance absorbs rounding in orientations that travel through the server.
	/// </summary>
	static bool Near(Quaternion _a, Quaternion _b)
	{
		return Quaternion.Angle(_a, _b) < 0.1f;
	}

	[Fact]
	public void AMasterStreamsItsControllerAndASynchronousSlaveReplaysItInTheGame()
	{
		SaveData.setLegalAccepted();
		// the master's game: its scene's manager starts the link and is the instance its loadingManager sends through
		OnlineManager master = OnlineScene.Manager(OnlineManager.RunningMode.Master);
		OnlineManager slave = OnlineScene.Follower();
		Assert.True(slave != null, "the slave never follows the master");
		// the viewer's game reads its own manager, as in its own process
		GVRProxy.onlineMgr = slave;

		Quaternion turned = Quaternion.Euler(-20f, 30f, 0f);
		GvrController.SetOrientation(turned);
		GvrController.Press(GvrController.Button.Click);
		Assert.True(OnlineScene.RunUntil(() => slave.GvrClickButton()), "the master's click never reaches the slave");
		Assert.True(slave.frameReceived());
		// the master stops streaming before the one controller of this process changes: the slave keeps its last frame
		master.enabled = false;
		GvrController.Release(GvrController.Button.Click);
		GvrController.SetOrientation(Quaternion.identity);

		Scenes.StartGame();
		Engine.Step();
		Assert.True(Engine.RunUntil(() => GameObject.Find("GameTitle") != null, 5f));
		float shown = Time.time;
		Assert.True(Engine.RunUntil(() => GameObject.Find("GameTitle") == null, 5f));
		// The title stays up between 1 and 1.1 seconds.
		Assert.InRange(Time.time - shown, 1f, 1.1f);
		Assert.True(GameObject.Find("LoadingCamera").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("FadeOut"));
		Assert.True(Near(turned, GameObject.Find("HalfHandPivot").transform.localRotation));
		Assert.False(GvrController.ClickButton);

		// the master loads a scene: its loadingManager sends it, the viewer gets it (here both games share one loadingManager)
		Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == Scenes.c_mainMenu, 30f));
		loadingManager.Instance.LoadScene(Scenes.c_hub);
		// The viewer's side is confirmed through the server's log of the scene sync.
		Assert.True(OnlineScene.RunUntil(() => Array.IndexOf(m_server.Logs, "OnSceneSync received " + Scenes.c_hub) >= 0));
		Assert.Equal(Scenes.c_hub, SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void AViewerReplaysAMastersSessionFromTheCanvasThroughGVRProxy()
	{
		UINetworkCanvas canvas = OnlineScene.Slave();
		OnlineManager master = OnlineScene.Manager(OnlineManager.RunningMode.Master);
		// a live viewer: once it has the master's last frame, the server has kept them all
		OnlineManager live = OnlineScene.Follower();
		Assert.True(live != null, "the live viewer never follows the master");
		Quaternion[] turns = { Quaternion.Euler(10f, 0f, 0f), Quaternion.Euler(0f, 20f, 0f), Quaternion.Euler(0f, 0f, 30f) };
		bool[] clicks = { true, false, true };
		for (int i = 0; i < turns.Length; i++)
		{
			GvrController.SetOrientation(turns[i]);
			if (clicks[i])
			{
				GvrController.Press(GvrController.Button.Click);
			}
			else
			{
				GvrController.Release(GvrController.Button.Click);
			}
			Engine.Step();
		}
		// The master is disabled before the shared controller is reset, so the identity
		// orientation is never streamed and turns[2] stays the last frame.
		master.enabled = false;
		GvrController.Release(GvrController.Button.Click);
		GvrController.SetOrientation(Quaternion.identity);
		Assert.True(OnlineScene.RunUntil(() => Near(turns[2], live.GvrOrientation())));

		Assert.True(OnlineScene.RunUntil(() => canvas.m_buttonReplay.interactable));
		Assert.True(OnlineScene.Click(canvas.m_buttonReplay));
		// next only advances when both the orientation and the click of frames[next] are seen, so
		// the frames must come in order. Repeats of a frame do not count twice. The failure
		// message reports how many frames matched.
		int next = 0;
		Assert.True(OnlineScene.RunUntil(() =>
		{
			if (Near(turns[next], GVRProxy.Orientation) && GVRProxy.ClickButton == clicks[next])
			{
				next++;
			}
			return next == turns.Length;
		}), "the replay gave " + next + " of the master's frames");
	}

	[Fact]
	public void TheNetworkCanvasListsTheMastersFollowsTheChosenOneAndComesBackWhenItLeaves()
	{
		UINetworkCanvas canvas = OnlineScene.Slave();
		Assert.False(canvas.m_buttonConnect.interactable);
		OnlineScene.Manager(OnlineManager.RunningMode.Master);
		OnlineScene.Manager(OnlineManager.RunningMode.Master);
		// Two masters make two clients, so the slider runs over indexes 0 to 1 and its maxValue is
		// 1.
		Assert.True(OnlineScene.RunUntil(() => OnlineManager.Instance.getClientsInfo() != null && OnlineManager.Instance.getClientsInfo().Length == 2));
		OnlineManager.NetworkClient[] clients = OnlineManager.Instance.getClientsInfo();
		Engine.Step();
		Assert.Equal(1f, canvas.m_clientsSlider.maxValue);

		// Slider value 1 picks clients[1]; the name and session labels follow that choice.
		canvas.m_clientsSlider.value = 1f;
		Assert.Equal(clients[1].ClientId, canvas.m_clientName.text);
		Assert.Equal(clients[1].getSessionsInfo()[0].SessionId, canvas.m_sessionName.text);
		Assert.True(OnlineScene.Click(canvas.m_buttonConnect));
		Assert.False(canvas.GetComponent<Canvas>().enabled);
		Assert.True(OnlineScene.RunUntil(() => OnlineManager.Instance.isSynchronousSlaveReady()));
		// Only the chosen master gets a slave; the other one gets none.
		Assert.Single(m_server.SlavesOf(clients[1].SocketId));
		Assert.Empty(m_server.SlavesOf(clients[0].SocketId));

		// the followed master's connection drops: the canvas shows again and the game reads its own controller
		m_server.Drop(clients[1].SocketId);
		Assert.True(OnlineScene.RunUntil(() => canvas.GetComponent<Canvas>().enabled));
		Assert.False(OnlineManager.Instance.isSynchronousSlaveReady());
		// Back on the local controller, a press reaches GVRProxy at once.
		GvrController.Press(GvrController.Button.Click);
		Assert.True(GVRProxy.ClickButton);
	}

	[Fact]
	public void AMasterOpensItsSessionAgainAfterEachDroppedConnection()
	{
		OnlineManager master = OnlineScene.Manager(OnlineManager.RunningMode.Master);
		string socketId = null;
		// socketId starts as null, so any id passes the first round. After that, each drop must be
		// followed by a session under a different SocketId.
		for (int drop = 0; drop < 3; drop++)
		{
			// the client list the server sends to every socket lists the master's session under its new connection
			Assert.True(OnlineScene.RunUntil(() => master.getClientsInfo() != null && master.getClientsInfo().Length == 1
				&& master.getClientsInfo()[0].SocketId != socketId), "no session after " + drop + " drops");
			socketId = master.getClientsInfo()[0].SocketId;
			m_server.Drop(socketId);
		}
	}

	[Fact]
	public void TheSlaveUploadsItsLogOfTheSyncsAndTheExceptionsOfItsHandlers()
	{
		UINetworkCanvas canvas = OnlineScene.Slave();
		OnlineManager master = OnlineScene.Manager(OnlineManager.RunningMode.Master);
		Assert.True(OnlineScene.Follow(canvas));

		master.setSave(new byte[] { 1, 2, 3 });
		Assert.True(OnlineScene.RunUntil(() => Array.IndexOf(m_server.Logs, "OnSaveSync received") >= 0));
		// a viewer without the player rig: the scene sync finds no loadingManager, and the handler's exception is uploaded
		loadingManager.Instance = null;
		master.setScene(Scenes.c_hub);
		Assert.True(OnlineScene.RunUntil(() => m_server.Exceptions.Length > 0));
		Assert.Contains("OnSceneSync received " + Scenes.c_hub, m_server.Logs);
		Assert.StartsWith("[Online] Exception in an event handler!", m_server.Exceptions[0]);
	}
}
