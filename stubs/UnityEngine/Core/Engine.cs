// The stand-in's own host API (no Unity counterpart): what Unity's player does around the scripts. The host (the
// Player, a test) resets the engine, registers scene builders and resources, and steps the frame loop.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Engine
	{
		public const float k_defaultDeltaTime = 1f / 60f;

		internal static bool s_inFrame;
		internal static bool sb_quitRequested;
		private static bool sb_quitSent;
		internal static readonly List<string> s_openedURLs = new List<string>();
		internal static readonly List<Exception> s_exceptions = new List<Exception>();
		internal static readonly Dictionary<string, Object> s_resources = new Dictionary<string, Object>();

		/// <summary>Raised by Reset, after everything is destroyed: the other parts of the engine clear their own state.</summary>
		internal static event Action onReset;

		/// <summary>True once the game called Application.Quit.</summary>
		public static bool quitRequested
		{
			get { return sb_quitRequested; }
		}

		/// <summary>Every URL the game passed to Application.OpenURL since Reset.</summary>
		public static IList<string> openedURLs
		{
			get { return s_openedURLs; }
		}

		/// <summary>Every exception logged since Reset (thrown by a message, a coroutine, an Invoke, or Debug.LogException).</summary>
		public static IList<Exception> exceptions
		{
			get { return s_exceptions; }
		}

		/// <summary>What Application.systemLanguage answers (English after Reset).</summary>
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

		/// <summary>Destroys every object (OnDisable/OnDestroy run), forgets scenes and their builders, build scenes,
		/// resources, coroutines, invokes, Time, PlayerPrefs, the recorded quit/URLs/exceptions. Keeps layer names.</summary>
		public static void Reset()
		{
			bool wasInFrame = s_inFrame;
			s_inFrame = true;
			try
			{
				Lifecycle.DestroyEverything();
			}
			finally
			{
				s_inFrame = wasInFrame;
			}
			CoroutineScheduler.Clear();
			Invoker.Clear();
			SceneManager.ResetScenes();
			Time.Reset();
			PlayerPrefs.DeleteAll();
			Resources.Clear();
			s_resources.Clear();
			Application.ResetState();
			sb_quitRequested = false;
			sb_quitSent = false;
			s_openedURLs.Clear();
			systemLanguage = SystemLanguage.English;
			if (onReset != null)
			{
				onReset();
			}
			s_exceptions.Clear();
			s_inFrame = false;
		}

		/// <summary>Runs one frame of _deltaTime seconds (unscaled): pending scene loads, Start, fixed steps (FixedUpdate,
		/// Physics.Simulate, WaitForFixedUpdate), Update, coroutines, Invoke, LateUpdate, end-of-frame Destroy,
		/// WaitForEndOfFrame.</summary>
		public static void Step(float _deltaTime = k_defaultDeltaTime)
		{
			if (s_inFrame)
			{
				throw new InvalidOperationException("Engine.Step called from inside a frame.");
			}
			s_inFrame = true;
			try
			{
				Time.BeginFrame(_deltaTime);
				SceneManager.ProcessPendingLoads();
				Lifecycle.RunPendingStarts();
				while (Time.NextFixedStep())
				{
					Time.s_inFixedStep = true;
					try
					{
						Lifecycle.RunPendingStarts();
						RunMessage(Registry.s_fixedUpdate, 0);
						try
						{
							Physics.Simulate(Time.fixedDeltaTime);
						}
						catch (Exception e)
						{
							Debug.LogException(e);
						}
						CoroutineScheduler.Run(CoroutineScheduler.Phase.FixedUpdate);
					}
					finally
					{
						Time.s_inFixedStep = false;
					}
				}
				Lifecycle.RunPendingStarts();
				RunMessage(Registry.s_update, 1);
				Lifecycle.RunPendingStarts();
				CoroutineScheduler.Run(CoroutineScheduler.Phase.Update);
				Invoker.Run();
				Lifecycle.RunPendingStarts();
				RunMessage(Registry.s_lateUpdate, 2);
				Lifecycle.ProcessDestroys();
				CoroutineScheduler.s_inEndOfFrame = true;
				try
				{
					CoroutineScheduler.Run(CoroutineScheduler.Phase.EndOfFrame);
				}
				finally
				{
					CoroutineScheduler.s_inEndOfFrame = false;
				}
				Lifecycle.ProcessDestroys();
				if (sb_quitRequested && !sb_quitSent)
				{
					sb_quitSent = true;
					Messenger.SendToAll("OnApplicationQuit");
				}
			}
			finally
			{
				Time.s_inFixedStep = false;
				s_inFrame = false;
			}
		}

		private static void RunMessage(List<Component> _list, int _message)
		{
			Component[] snapshot = _list.ToArray();
			foreach (Component component in snapshot)
			{
				if (!component.mb_started || !component.IsRunnable())
				{
					continue;
				}
				MessageTable table = component.m_messages;
				Messenger.Call(component, _message == 0 ? table.m_fixedUpdate : _message == 1 ? table.m_update : table.m_lateUpdate);
			}
		}

		public static void RunFrames(int _count, float _deltaTime = k_defaultDeltaTime)
		{
			for (int i = 0; i < _count; i++)
			{
				Step(_deltaTime);
			}
		}

		/// <summary>Runs as many frames of _deltaTime as make _seconds (rounded up).</summary>
		public static void RunSeconds(float _seconds, float _deltaTime = k_defaultDeltaTime)
		{
			RunFrames((int)Math.Ceiling(_seconds / _deltaTime - 1e-4), _deltaTime);
		}

		/// <summary>Steps frames until _condition holds (checked before each frame) or _maxSeconds have run; says whether it held.</summary>
		public static bool RunUntil(Func<bool> _condition, float _maxSeconds, float _deltaTime = k_defaultDeltaTime)
		{
			int frames = (int)Math.Ceiling(_maxSeconds / _deltaTime - 1e-4);
			for (int i = 0; i < frames; i++)
			{
				if (_condition())
				{
					return true;
				}
				Step(_deltaTime);
			}
			return _condition();
		}

		/// <summary>The application goes to the background (true) or comes back (false): OnApplicationPause as on a phone.</summary>
		public static void SetApplicationPaused(bool _paused)
		{
			foreach (GameObject go in Object.FindObjectsOfType<GameObject>())
			{
				go.SendMessage("OnApplicationPause", _paused, SendMessageOptions.DontRequireReceiver);
			}
		}

		/// <summary>Registers the code that creates a scene's objects: it runs when the scene loads, and what it creates
		/// belongs to that scene; their Awake/OnEnable run once it returns, as after Unity's deserialization.</summary>
		public static void RegisterScene(string _name, Action _build)
		{
			SceneManager.s_builders[_name] = _build;
		}

		/// <summary>The scenes of the build settings, in build-index order (for LoadScene(int)).</summary>
		public static void SetBuildScenes(params string[] _names)
		{
			SceneManager.s_buildScenes.Clear();
			SceneManager.s_buildScenes.AddRange(_names);
		}

		/// <summary>Names a layer of the project's tag manager (LayerMask.NameToLayer/LayerToName).</summary>
		public static void SetLayerName(int _layer, string _name)
		{
			LayerMask.s_layerNames[_layer] = _name;
		}

		/// <summary>An asset Resources.Load answers for _path (a prefab from CreatePrefab, a ScriptableObject...).</summary>
		public static void RegisterResource(string _path, Object _asset)
		{
			s_resources[_path] = _asset;
		}

		/// <summary>Creates the root of a prefab asset: it belongs to no scene, Find does not see it, and its hierarchy
		/// (children parented under it, components added to it) gets no message; Instantiate makes live copies.</summary>
		public static GameObject CreatePrefab(string _name)
		{
			GameObject root = new GameObject(_name, typeof(Transform), true, false);
			if (root.m_scene != null)
			{
				root.m_scene.m_roots.Remove(root);
			}
			root.m_scene = null;
			root.mb_isAsset = true;
			Lifecycle.Refresh(root);
			return root;
		}

		internal static void RecordException(Exception _exception)
		{
			s_exceptions.Add(_exception);
		}
	}
}
