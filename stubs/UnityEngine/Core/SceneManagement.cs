// Stand-in for UnityEngine.SceneManagement (Scene, SceneManager, LoadSceneMode): scenes are built by code the host
// registers per name (Engine.RegisterScene); a scene with nothing registered loads empty.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single = 0,
		Additive = 1
	}

	/// <summary>What the stand-in knows of one scene: its name, build index and root GameObjects.</summary>
	internal sealed class SceneData
	{
		private static int s_nextHandle = 1;

		internal readonly string m_name;
		internal readonly int m_buildIndex;
		internal readonly int m_handle;
		internal bool mb_loaded;
		/// <summary>True while its builder runs: its objects wait for Awake until the whole scene exists.</summary>
		internal bool mb_building;
		internal readonly List<GameObject> m_roots = new List<GameObject>();

		internal SceneData(string _name, int _buildIndex)
		{
			m_name = _name;
			m_buildIndex = _buildIndex;
			m_handle = s_nextHandle++;
		}
	}

	public struct Scene
	{
		private readonly int m_Handle;

		internal Scene(int _handle)
		{
			m_Handle = _handle;
		}

		internal SceneData Data
		{
			get { return SceneManager.Find(m_Handle); }
		}

		public int handle
		{
			get { return m_Handle; }
		}

		public string name
		{
			get { SceneData data = Data; return data != null ? data.m_name : null; }
		}

		public string path
		{
			// This path is built from the name alone, while Unity gives the scene's actual asset
			// path, which need not be directly under Assets.
			get { SceneData data = Data; return data != null ? "Assets/" + data.m_name + ".unity" : null; }
		}

		public int buildIndex
		{
			get { SceneData data = Data; return data != null ? data.m_buildIndex : -1; }
		}

		public bool isLoaded
		{
			get { SceneData data = Data; return data != null && data.mb_loaded; }
		}

		public int rootCount
		{
			get { SceneData data = Data; return data != null ? data.m_roots.Count : 0; }
		}

		public bool IsValid()
		{
			return Data != null;
		}

		public GameObject[] GetRootGameObjects()
		{
			SceneData data = Data;
			return data != null ? data.m_roots.ToArray() : new GameObject[0];
		}

		public void GetRootGameObjects(List<GameObject> _rootGameObjects)
		{
			_rootGameObjects.Clear();
			SceneData data = Data;
			if (data != null)
			{
				_rootGameObjects.AddRange(data.m_roots);
			}
		}

		public static bool operator ==(Scene _lhs, Scene _rhs)
		{
			return _lhs.m_Handle == _rhs.m_Handle;
		}

		public static bool operator !=(Scene _lhs, Scene _rhs)
		{
			return _lhs.m_Handle != _rhs.m_Handle;
		}

		public override bool Equals(object _other)
		{
			return _other is Scene && ((Scene)_other).m_Handle == m_Handle;
		}

		public override int GetHashCode()
		{
			return m_Handle;
		}
	}

	public class SceneManager
	{
		private sealed class PendingLoad
		{
			internal string m_name;
			internal LoadSceneMode m_mode;
			internal AsyncOperation m_operation;
		}

		private static readonly Dictionary<int, SceneData> s_byHandle = new Dictionary<int, SceneData>();
		private static readonly List<SceneData> s_loaded = new List<SceneData>();
		private static readonly List<SceneData> s_building = new List<SceneData>();
		private static readonly List<PendingLoad> s_pending = new List<PendingLoad>();
		internal static readonly Dictionary<string, Action> s_builders = new Dictionary<string, Action>();
		internal static readonly List<string> s_buildScenes = new List<string>();
		private static SceneData s_active;
		private static SceneData s_dontDestroyOnLoad;

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
		public static event UnityAction<Scene> sceneUnloaded;
		public static event UnityAction<Scene, Scene> activeSceneChanged;

		static SceneManager()
		{
			ResetScenes();
		}

		public static int sceneCount
		{
			get { return s_loaded.Count; }
		}

		public static int sceneCountInBuildSettings
		{
			get { return s_buildScenes.Count; }
		}

		public static Scene GetActiveScene()
		{
			return new Scene(s_active.m_handle);
		}

		public static bool SetActiveScene(Scene _scene)
		{
			SceneData data = _scene.Data;
			if (data == null || !data.mb_loaded || !s_loaded.Contains(data))
			{
				return false;
			}
			SetActive(data);
			return true;
		}

		public static Scene GetSceneAt(int _index)
		{
			return new Scene(s_loaded[_index].m_handle);
		}

		/// <summary>
		/// This matches the scene name exactly, while Unity also accepts the scene's path as shown
		/// in the Build Settings.
		/// </summary>
		public static Scene GetSceneByName(string _name)
		{
			foreach (SceneData data in s_loaded)
			{
				if (data.m_name == _name)
				{
					return new Scene(data.m_handle);
				}
			}
			return default(Scene);
		}

		public static Scene GetSceneByBuildIndex(int _buildIndex)
		{
			foreach (SceneData data in s_loaded)
			{
				if (data.m_buildIndex == _buildIndex)
				{
					return new Scene(data.m_handle);
				}
			}
			return default(Scene);
		}

		public static void LoadScene(string _sceneName)
		{
			LoadScene(_sceneName, LoadSceneMode.Single);
		}

		/// <summary>Loads on the next frame, as Unity; called by the host outside a frame, loads at once.</summary>
		public static void LoadScene(string _sceneName, LoadSceneMode _mode)
		{
			if (Engine.s_inFrame)
			{
				s_pending.Add(new PendingLoad { m_name = _sceneName, m_mode = _mode });
			}
			else
			{
				Load(_sceneName, _mode);
			}
		}

		public static void LoadScene(int _sceneBuildIndex)
		{
			LoadScene(_sceneBuildIndex, LoadSceneMode.Single);
		}

		public static void LoadScene(int _sceneBuildIndex, LoadSceneMode _mode)
		{
			string name = NameOfBuildIndex(_sceneBuildIndex);
			if (name != null)
			{
				LoadScene(name, _mode);
			}
		}

		public static AsyncOperation LoadSceneAsync(string _sceneName)
		{
			return LoadSceneAsync(_sceneName, LoadSceneMode.Single);
		}

		/// <summary>Completes at the start of a following frame, once allowSceneActivation is true.</summary>
		public static AsyncOperation LoadSceneAsync(string _sceneName, LoadSceneMode _mode)
		{
			AsyncOperation operation = new AsyncOperation();
			s_pending.Add(new PendingLoad { m_name = _sceneName, m_mode = _mode, m_operation = operation });
			return operation;
		}

		public static AsyncOperation LoadSceneAsync(int _sceneBuildIndex)
		{
			return LoadSceneAsync(_sceneBuildIndex, LoadSceneMode.Single);
		}

		public static AsyncOperation LoadSceneAsync(int _sceneBuildIndex, LoadSceneMode _mode)
		{
			string name = NameOfBuildIndex(_sceneBuildIndex);
			return name != null ? LoadSceneAsync(name, _mode) : null;
		}

		private static string NameOfBuildIndex(int _buildIndex)
		{
			if (_buildIndex < 0 || _buildIndex >= s_buildScenes.Count)
			{
				Debug.LogError("Scene with build index: " + _buildIndex + " couldn't be loaded because it has not been added to the build settings.");
				return null;
			}
			return s_buildScenes[_buildIndex];
		}

		// ---- Stand-in internals ----

		internal static SceneData Find(int _handle)
		{
			SceneData data;
			return s_byHandle.TryGetValue(_handle, out data) ? data : null;
		}

		/// <summary>The scene new GameObjects go to: the one being built, else the active one.</summary>
		internal static SceneData CreationScene()
		{
			return s_building.Count > 0 ? s_building[s_building.Count - 1] : s_active;
		}

		internal static void MoveToDontDestroyOnLoad(GameObject _root)
		{
			if (_root.m_scene == s_dontDestroyOnLoad || _root.mb_isAsset)
			{
				return;
			}
			if (_root.m_scene != null)
			{
				_root.m_scene.m_roots.Remove(_root);
			}
			_root.m_scene = s_dontDestroyOnLoad;
			s_dontDestroyOnLoad.m_roots.Add(_root);
			// Moved out of a scene being built, it does not wait for the end of the build.
			Lifecycle.Refresh(_root);
		}

		/// <summary>Start of a frame: performs the loads asked for before (async ones once they may activate).</summary>
		internal static void ProcessPendingLoads()
		{
			while (s_pending.Count > 0)
			{
				PendingLoad load = s_pending[0];
				if (load.m_operation != null && !load.m_operation.allowSceneActivation)
				{
					load.m_operation.m_progress = 0.9f;
					return;
				}
				s_pending.RemoveAt(0);
				Load(load.m_name, load.m_mode);
				if (load.m_operation != null)
				{
					load.m_operation.m_progress = 1f;
					load.m_operation.mb_isDone = true;
				}
			}
		}

		private static void Load(string _name, LoadSceneMode _mode)
		{
			if (_mode == LoadSceneMode.Single)
			{
				foreach (SceneData old in s_loaded.ToArray())
				{
					Unload(old);
				}
			}
			SceneData data = new SceneData(_name, s_buildScenes.IndexOf(_name));
			data.mb_building = true;
			s_byHandle[data.m_handle] = data;
			s_loaded.Add(data);
			if (_mode == LoadSceneMode.Single)
			{
				SetActive(data);
			}
			Action builder;
			if (_name != null && s_builders.TryGetValue(_name, out builder))
			{
				s_building.Add(data);
				try
				{
					builder();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
				finally
				{
					s_building.Remove(data);
				}
			}
			else
			{
				// Here an unknown scene still loads, as an empty scene, while Unity logs an error
				// for a scene that is not in the build settings and loads nothing.
				Debug.Log("Scene '" + _name + "' has nothing registered: it loads empty.");
			}
			data.mb_building = false;
			Lifecycle.Refresh(data.m_roots);
			data.mb_loaded = true;
			if (_mode == LoadSceneMode.Single)
			{
				Time.LevelLoaded();
			}
			Raise(() => { if (sceneLoaded != null) sceneLoaded(new Scene(data.m_handle), _mode); });
		}

		private static void Unload(SceneData _scene)
		{
			foreach (GameObject root in _scene.m_roots.ToArray())
			{
				Object.DestroyImmediate(root);
			}
			_scene.mb_loaded = false;
			s_loaded.Remove(_scene);
			Raise(() => { if (sceneUnloaded != null) sceneUnloaded(new Scene(_scene.m_handle)); });
		}

		private static void SetActive(SceneData _scene)
		{
			SceneData previous = s_active;
			s_active = _scene;
			if (previous != _scene)
			{
				Raise(() => { if (activeSceneChanged != null) activeSceneChanged(new Scene(previous.m_handle), new Scene(_scene.m_handle)); });
			}
		}

		private static void Raise(Action _raise)
		{
			try
			{
				_raise();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		/// <summary>Engine.Reset: no scene but an empty, unnamed active one; registrations and listeners forgotten.</summary>
		internal static void ResetScenes()
		{
			s_byHandle.Clear();
			s_loaded.Clear();
			s_building.Clear();
			s_pending.Clear();
			s_builders.Clear();
			s_buildScenes.Clear();
			sceneLoaded = null;
			sceneUnloaded = null;
			activeSceneChanged = null;
			s_active = new SceneData("", -1);
			s_active.mb_loaded = true;
			s_byHandle[s_active.m_handle] = s_active;
			s_loaded.Add(s_active);
			s_dontDestroyOnLoad = new SceneData("DontDestroyOnLoad", -1);
			s_dontDestroyOnLoad.mb_loaded = true;
			s_byHandle[s_dontDestroyOnLoad.m_handle] = s_dontDestroyOnLoad;
		}
	}
}
