using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Online area: OnlineManager's link to the session server (the stand-in of stubs/SessionServer, started here on a free
// loopback port that OnlineConfig.serverURL points at), the slave's network canvas, the log upload. Master and slave
// run in this one process, on one controller stand-in.
public class OnlineTests : IDisposable
{
	readonly SessionServer m_server;

	public OnlineTests()
	{
		TestGame.Reset();
		m_server = SessionServer.Start();
		OnlineConfig.serverURL = m_server.Url;
	}

	public void Dispose()
	{
		TestGame.Reset();
		m_server.Dispose();
	}

	static bool Near(Quaternion _a, Quaternion _b)
	{
		return Quaternion.Angle(_a, _b) < 0.1f;
	}

	[Fact]
	public void AMasterStreamsItsControllerAndASynchronousSlaveReplaysItInTheGame()
	{
		SaveData.setLegalAccepted();
		UINetworkCanvas canvas = OnlineScene.Slave();
		OnlineManager master = OnlineScene.Manager(OnlineManager.RunningMode.Master);
		Assert.True(OnlineScene.Follow(canvas), "the slave never follows the master");
		OnlineManager slave = OnlineManager.Instance;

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
		Assert.InRange(Time.time - shown, 1f, 1.1f);
		Assert.True(GameObject.Find("LoadingCamera").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("FadeOut"));
		Assert.True(Near(turned, GameObject.Find("HalfHandPivot").transform.localRotation));
		Assert.False(GvrController.ClickButton);

		// the master's scene, as its loadingManager sends it: the slave's loadingManager goes there
		Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == Scenes.c_mainMenu, 30f));
		master.setScene(Scenes.c_hub);
		Assert.True(OnlineScene.RunUntil(() => SceneManager.GetActiveScene().name == Scenes.c_hub));
	}

	[Fact]
	public void TheNetworkCanvasListsTheMastersFollowsTheChosenOneAndComesBackWhenItLeaves()
	{
		UINetworkCanvas canvas = OnlineScene.Slave();
		Assert.False(canvas.m_buttonConnect.interactable);
		OnlineScene.Manager(OnlineManager.RunningMode.Master);
		OnlineScene.Manager(OnlineManager.RunningMode.Master);
		Assert.True(OnlineScene.RunUntil(() => OnlineManager.Instance.getClientsInfo() != null && OnlineManager.Instance.getClientsInfo().Length == 2));
		OnlineManager.NetworkClient[] clients = OnlineManager.Instance.getClientsInfo();
		Engine.Step();
		Assert.Equal(1f, canvas.m_clientsSlider.maxValue);

		canvas.m_clientsSlider.value = 1f;
		Assert.Equal(clients[1].ClientId, canvas.m_clientName.text);
		Assert.Equal(clients[1].getSessionsInfo()[0].SessionId, canvas.m_sessionName.text);
		Assert.True(OnlineScene.Click(canvas.m_buttonConnect));
		Assert.False(canvas.GetComponent<Canvas>().enabled);
		Assert.True(OnlineScene.RunUntil(() => OnlineManager.Instance.isSynchronousSlaveReady()));
		Assert.Single(m_server.SlavesOf(clients[1].SocketId));
		Assert.Empty(m_server.SlavesOf(clients[0].SocketId));

		// the followed master's connection drops: the canvas shows again and the game reads its own controller
		m_server.Drop(clients[1].SocketId);
		Assert.True(OnlineScene.RunUntil(() => canvas.GetComponent<Canvas>().enabled));
		Assert.False(OnlineManager.Instance.isSynchronousSlaveReady());
		GvrController.Press(GvrController.Button.Click);
		Assert.True(GVRProxy.ClickButton);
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
