using System;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

// What the online scenes hold: OnlineManagers started in a running mode, and the slave's network canvas. The session
// server (stubs/SessionServer) answers on its own threads, so waits on it run frames against real time.
public static class OnlineScene
{
	// An OnlineManager as a scene holds it (kept across scene loads), started in _mode.
	public static OnlineManager Manager(OnlineManager.RunningMode _mode)
	{
		GameObject go = new GameObject("OnlineManager " + _mode);
		UnityEngine.Object.DontDestroyOnLoad(go);
		// Inactive while built, so the manager's Awake and OnEnable run only at SetActive(true),
		// after m_startRunningMode is set.
		go.SetActive(false);
		OnlineManager manager = go.AddComponent<OnlineManager>();
		Scenes.Set(manager, "m_startRunningMode", _mode);
		go.SetActive(true);
		return manager;
	}

	// A synchronous slave's viewer: its OnlineManager and the network canvas, their UI callbacks joined as the scene
	// joins them. After its Start the slave is the game's OnlineManager.Instance; back once the slave's session is open
	// (the server sent it the client list).
	public static UINetworkCanvas Slave()
	{
		Manager(OnlineManager.RunningMode.SlaveSynchronous);
		GameObject root = new GameObject("NetworkCanvas");
		UnityEngine.Object.DontDestroyOnLoad(root);
		root.SetActive(false);
		root.AddComponent<Canvas>();
		UINetworkCanvas canvas = root.AddComponent<UINetworkCanvas>();
		canvas.m_clientsSlider = Scenes.Child("ClientsSlider", root).AddComponent<Slider>();
		canvas.m_clientName = Scenes.Child("ClientName", root).AddComponent<Text>();
		canvas.m_clientNickName = Scenes.Child("ClientNickName", root).AddComponent<Text>();
		canvas.m_sesssionsSlider = Scenes.Child("SessionsSlider", root).AddComponent<Slider>();
		canvas.m_sessionName = Scenes.Child("SessionName", root).AddComponent<Text>();
		canvas.m_sessionNickname = Scenes.Child("SessionNickname", root).AddComponent<Text>();
		canvas.m_sessionInfos = Scenes.Child("SessionInfos", root).AddComponent<Text>();
		canvas.m_buttonConnect = Scenes.Child("Connect", root).AddComponent<Button>();
		canvas.m_buttonReplay = Scenes.Child("Replay", root).AddComponent<Button>();
		canvas.m_clientsSlider.onValueChanged.AddListener(canvas.SliderClients_Changed);
		canvas.m_sesssionsSlider.onValueChanged.AddListener(canvas.SliderSessions_Changed);
		canvas.m_buttonConnect.onClick.AddListener(canvas.OnConnect);
		canvas.m_buttonReplay.onClick.AddListener(canvas.OnReplay);
		root.SetActive(true);
		// Runs the frame in which the slave starts and becomes OnlineManager.Instance; the client
		// list comes later, from the server's threads.
		Engine.Step();
		RunUntil(() => OnlineManager.Instance.getClientsInfo() != null);
		return canvas;
	}

	// A click on a UI button, which takes it only while it is interactable.
	public static bool Click(Button _button)
	{
		if (!_button.interactable)
		{
			return false;
		}
		_button.onClick.Invoke();
		return true;
	}

	// Connects the slave to the first master its canvas lists.
	public static bool Follow(UINetworkCanvas _canvas)
	{
		// Short-circuits: a timeout on the button stops before the click, and a refused click
		// stops before the wait.
		return RunUntil(() => _canvas.m_buttonConnect.interactable) && Click(_canvas.m_buttonConnect)
			&& RunUntil(() => OnlineManager.Instance.isSynchronousSlaveReady());
	}

	// A synchronous slave without a canvas, following the one master listed, as the canvas's Connect does; null if it never follows.
	public static OnlineManager Follower()
	{
		OnlineManager slave = Manager(OnlineManager.RunningMode.SlaveSynchronous);
		// Waits for exactly one listed master; with two or more listed this times out and gives
		// null.
		if (!RunUntil(() => slave.getClientsInfo() != null && slave.getClientsInfo().Length == 1))
		{
			return null;
		}
		// The first session of that master, so the master must already list at least one session.
		slave.connectToSession(slave.getClientsInfo()[0], slave.getClientsInfo()[0].getSessionsInfo()[0]);
		return RunUntil(() => slave.isSynchronousSlaveReady()) ? slave : null;
	}

	// Steps frames until the condition holds, for at most _seconds of real time.
	public static bool RunUntil(Func<bool> _condition, double _seconds = 10.0)
	{
		Stopwatch watch = Stopwatch.StartNew();
		// The condition is tested before the clock, so one that already holds returns true at
		// once, even with _seconds at 0.
		while (!_condition())
		{
			if (watch.Elapsed.TotalSeconds > _seconds)
			{
				return false;
			}
			Engine.Step();
			// Gives the server's threads time between frames instead of spinning.
			Thread.Sleep(2);
		}
		return true;
	}
}
