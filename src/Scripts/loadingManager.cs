using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections;
using System.Collections.Generic;

// Scene loader of the persistent rig (see StaticPrefabSingleton): every map change goes through it.
// A load leaves the current scene (tracking, play time, onSceneChange), shows the loading screen
// (the "transitionMap" scene), then loads the asked scene asynchronously.
public class loadingManager : MonoBehaviour
{
	// scenes the flow knows by name
	private const string c_bootScene = "Boot";
	private const string c_legalScene = "Legal";
	private const string c_mainMenuScene = "MainMenu";
	private const string c_hubScene = "Labo";
	private const string c_transitionScene = "transitionMap";

	public static loadingManager Instance;

	// scene name -> map name sent to the tracking
	public static Dictionary<string, string> m_mapName = new Dictionary<string, string>
	{
		{ c_bootScene, "Boot" },
		{ c_legalScene, "Legal" },
		{ c_mainMenuScene, "MainMenu" },
		{ "Office", "Office" },
		{ c_hubScene, "Lab" },
		{ "Surgery", "Surgery" },
		{ "Stadium", "Stadium" },
		{ "Mall", "Mall" },
		{ "Cave", "BatCave" }
	};

	// time the non immediate loads leave to the current scene before the loading screen
	public float m_loadingScreenDelay = 1f;

	[NonSerialized]
	public string m_currentScene;
	// the main menu plays its full intro until it has been shown once
	[NonSerialized]
	public bool m_fullMainMenuAnim = true;
	// set while going to the main menu, so that sequences still running in the scene we leave stop
	[NonSerialized]
	public bool m_setGoingToMainMenu = false;

	public event Action onSceneChange;

	private float m_mapStartTime;
	private bool mb_loading = false;

	private void Awake()
	{
		if (Instance != null && Instance != this)
		{
			return;
		}
		Instance = this;
		DontDestroyOnLoad(transform.root.gameObject);

		m_currentScene = SceneManager.GetActiveScene().name;
		m_mapStartTime = Time.time;
		SceneManager.sceneLoaded += OnSceneLoaded;
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			SceneManager.sceneLoaded -= OnSceneLoaded;
		}
	}

	public void LoadScene(string _sceneName, bool _loadingScreenImmediate = false)
	{
		if (mb_loading)
		{
			Debug.Log("loadingManager: " + _sceneName + " asked while loading, ignored");
			return;
		}
		mb_loading = true;
		m_setGoingToMainMenu = _sceneName == c_mainMenuScene;
		StartCoroutine(LoadSceneRoutine(_sceneName, _loadingScreenImmediate));
	}

	public void ReloadScene()
	{
		LoadScene(m_currentScene, true);
	}

	public void BackToHub()
	{
		LoadScene(c_hubScene);
	}

	public string GetCurrentScene()
	{
		return m_currentScene;
	}

	public float GetCurrentMapPlayTime()
	{
		return Time.time - m_mapStartTime;
	}

	// pause menu and tutorials: in the maps only, not while loading
	public bool isPauseAllowed()
	{
		return !mb_loading && isGameScene();
	}

	public bool isMainMenu()
	{
		return m_currentScene == c_mainMenuScene;
	}

	// the remote and its ray: the maps and the main menu (pointing at its buttons)
	public bool isSceneHasTools()
	{
		return m_currentScene != c_bootScene && m_currentScene != c_legalScene && m_currentScene != c_transitionScene;
	}

	public bool isInventoryAllowed()
	{
		return !mb_loading && isGameScene();
	}

	private bool isGameScene()
	{
		return m_currentScene != c_bootScene && m_currentScene != c_legalScene
			&& m_currentScene != c_mainMenuScene && m_currentScene != c_transitionScene;
	}

	private IEnumerator LoadSceneRoutine(string _sceneName, bool _loadingScreenImmediate)
	{
		if (!_loadingScreenImmediate)
		{
			yield return new WaitForSecondsRealtime(m_loadingScreenDelay);
		}

		// leave the current map
		int playedTime = (int)GetCurrentMapPlayTime();
		if (TrackingManager.Instance != null)
		{
			TrackingManager.Instance.SendEventExitScene(m_currentScene, playedTime, !_loadingScreenImmediate);
		}
		SaveData.OnSceneUnload(playedTime);

		if (onSceneChange != null)
		{
			onSceneChange();
		}

		// loading screen, then the asked scene
		SceneManager.LoadScene(c_transitionScene);
		yield return null;

		AsyncOperation loading = SceneManager.LoadSceneAsync(_sceneName);
		yield return loading;
	}

	private void OnSceneLoaded(Scene _scene, LoadSceneMode _mode)
	{
		if (_mode != LoadSceneMode.Single)
		{
			return;
		}

		m_currentScene = _scene.name;
		m_mapStartTime = Time.time;
		if (m_currentScene != c_transitionScene)
		{
			mb_loading = false;
		}

		if (OnlineManager.exists)
		{
			OnlineManager.Instance.setScene(m_currentScene);
		}
	}
}
