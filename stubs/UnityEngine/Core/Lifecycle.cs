// Stand-in for Unity's object bookkeeping: the registry of live objects, activation (Awake, OnEnable, OnDisable,
// Start) and destruction (OnDestroy, end-of-frame Destroy).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Every GameObject, component and ScriptableObject alive, in creation order.</summary>
	internal static class Registry
	{
		private static readonly List<GameObject> s_gameObjects = new List<GameObject>();
		private static readonly List<Component> s_components = new List<Component>();
		private static readonly List<Object> s_otherObjects = new List<Object>();
		internal static readonly List<Component> s_fixedUpdate = new List<Component>();
		internal static readonly List<Component> s_update = new List<Component>();
		internal static readonly List<Component> s_lateUpdate = new List<Component>();
		// FindObjectsOfType(component type) is asked every fixed step (physics): the components of each asked type are
		// kept until a component is added or removed.
		private static readonly Dictionary<Type, List<Component>> s_byType = new Dictionary<Type, List<Component>>();

		internal static void AddGameObject(GameObject _go)
		{
			s_gameObjects.Add(_go);
		}

		internal static void RemoveGameObject(GameObject _go)
		{
			s_gameObjects.Remove(_go);
		}

		internal static List<GameObject> GameObjects()
		{
			return s_gameObjects;
		}

		internal static GameObject[] GameObjectsSnapshot()
		{
			return s_gameObjects.ToArray();
		}

		internal static Component[] ComponentsSnapshot()
		{
			return s_components.ToArray();
		}

		internal static void AddComponent(Component _component)
		{
			s_components.Add(_component);
			s_byType.Clear();
			MessageTable table = MessageTable.Get(_component.GetType());
			_component.m_messages = table;
			if (table.m_fixedUpdate != null)
			{
				s_fixedUpdate.Add(_component);
			}
			if (table.m_update != null)
			{
				s_update.Add(_component);
			}
			if (table.m_lateUpdate != null)
			{
				s_lateUpdate.Add(_component);
			}
		}

		internal static void RemoveComponent(Component _component)
		{
			s_components.Remove(_component);
			s_byType.Clear();
			MessageTable table = MessageTable.Get(_component.GetType());
			if (table.m_fixedUpdate != null)
			{
				s_fixedUpdate.Remove(_component);
			}
			if (table.m_update != null)
			{
				s_update.Remove(_component);
			}
			if (table.m_lateUpdate != null)
			{
				s_lateUpdate.Remove(_component);
			}
		}

		internal static void AddOther(Object _object)
		{
			s_otherObjects.Add(_object);
		}

		internal static void RemoveOther(Object _object)
		{
			s_otherObjects.Remove(_object);
		}

		internal static Object[] OthersSnapshot()
		{
			return s_otherObjects.ToArray();
		}

		/// <summary>FindObjectsOfType: GameObjects and components active in a scene, and ScriptableObjects.</summary>
		internal static void CollectLiveObjects(Type _type, List<Object> _result)
		{
			if (_type.IsAssignableFrom(typeof(GameObject)))
			{
				foreach (GameObject go in s_gameObjects)
				{
					if (go.IsFindable())
					{
						_result.Add(go);
					}
				}
			}
			if (typeof(Component).IsAssignableFrom(_type) || _type.IsAssignableFrom(typeof(Component)))
			{
				List<Component> ofType;
				if (!s_byType.TryGetValue(_type, out ofType))
				{
					ofType = s_components.FindAll(c => _type.IsInstanceOfType(c));
					s_byType[_type] = ofType;
				}
				foreach (Component component in ofType)
				{
					if (!component.mb_destroyed && component.m_gameObject.IsFindable())
					{
						_result.Add(component);
					}
				}
			}
			foreach (Object other in s_otherObjects)
			{
				if (_type.IsInstanceOfType(other) && !other.mb_destroyed)
				{
					_result.Add(other);
				}
			}
		}

		internal static void Clear()
		{
			s_byType.Clear();
			s_gameObjects.Clear();
			s_components.Clear();
			s_otherObjects.Clear();
			s_fixedUpdate.Clear();
			s_update.Clear();
			s_lateUpdate.Clear();
		}
	}

	/// <summary>Activation, Start and destruction, as Unity orders them.</summary>
	internal static class Lifecycle
	{
		private struct PendingDestroy
		{
			internal Object m_object;
			internal double m_time;
		}

		private static readonly List<Component> s_pendingStart = new List<Component>();
		private static readonly List<PendingDestroy> s_pendingDestroy = new List<PendingDestroy>();

		// ---- Activation ----

		/// <summary>Recomputes the hierarchy state under a GameObject and sends OnEnable/OnDisable (and Awake) for what changed.</summary>
		internal static void Refresh(GameObject _go)
		{
			List<GameObject> changed = new List<GameObject>();
			Recompute(_go, changed);
			Dispatch(changed);
		}

		/// <summary>The same for several roots at once (a scene that finished loading): every flag first, then the messages.</summary>
		internal static void Refresh(IList<GameObject> _roots)
		{
			List<GameObject> changed = new List<GameObject>();
			foreach (GameObject root in new List<GameObject>(_roots))
			{
				Recompute(root, changed);
			}
			Dispatch(changed);
		}

		private static void Recompute(GameObject _go, List<GameObject> _changed)
		{
			Transform parent = _go.m_transform.m_parent;
			bool parentActive;
			bool inAsset;
			bool inBuilding;
			if ((object)parent != null)
			{
				GameObject parentGo = parent.m_gameObject;
				parentActive = parentGo.mb_activeInHierarchy;
				inAsset = parentGo.mb_inAsset;
				inBuilding = parentGo.mb_inBuilding;
			}
			else
			{
				parentActive = true;
				inAsset = _go.mb_isAsset;
				inBuilding = _go.m_scene != null && _go.m_scene.mb_building;
			}
			bool wasLive = _go.mb_live;
			_go.mb_activeInHierarchy = _go.mb_activeSelf && parentActive && !_go.mb_destroyed;
			_go.mb_inAsset = inAsset;
			_go.mb_inBuilding = inBuilding;
			_go.mb_live = _go.mb_activeInHierarchy && !inAsset && !inBuilding;
			if (wasLive != _go.mb_live)
			{
				_changed.Add(_go);
			}
			List<Transform> children = _go.m_transform.m_children;
			for (int i = 0; i < children.Count; i++)
			{
				Recompute(children[i].m_gameObject, _changed);
			}
		}

		private static void Dispatch(List<GameObject> _changed)
		{
			// as Unity: the engine's own components of what comes alive are ready before any script's Awake
			foreach (GameObject go in _changed)
			{
				if (go.mb_live && !go.mb_destroyed)
				{
					foreach (Component component in go.m_components.ToArray())
					{
						if (!(component is MonoBehaviour))
						{
							ActivateComponent(component);
						}
					}
				}
			}
			foreach (GameObject go in _changed)
			{
				if (go.mb_destroyed)
				{
					continue;
				}
				Component[] components = go.m_components.ToArray();
				if (go.mb_live)
				{
					foreach (Component component in components)
					{
						ActivateComponent(component);
					}
				}
				else
				{
					foreach (Component component in components)
					{
						DeactivateComponent(component);
					}
				}
			}
		}

		/// <summary>A component of a live GameObject: Awake once, then OnEnable if enabled.</summary>
		internal static void ActivateComponent(Component _component)
		{
			if (!_component.IsAlive() || !_component.m_gameObject.mb_live)
			{
				return;
			}
			if (!_component.mb_awoken)
			{
				_component.mb_awoken = true;
				Messenger.Call(_component, MessageTable.Get(_component.GetType()).m_awake);
			}
			EnableComponent(_component);
		}

		internal static void EnableComponent(Component _component)
		{
			if (!_component.IsRunnable() || _component.mb_enabledCalled)
			{
				return;
			}
			_component.mb_enabledCalled = true;
			if (!_component.mb_started && !_component.mb_startQueued)
			{
				_component.mb_startQueued = true;
				s_pendingStart.Add(_component);
			}
			Messenger.Call(_component, MessageTable.Get(_component.GetType()).m_onEnable);
		}

		internal static void DisableComponent(Component _component)
		{
			if (!_component.mb_enabledCalled)
			{
				return;
			}
			_component.mb_enabledCalled = false;
			Messenger.Call(_component, MessageTable.Get(_component.GetType()).m_onDisable);
		}

		/// <summary>Its GameObject left the live hierarchy: OnDisable, and its coroutines stop.</summary>
		private static void DeactivateComponent(Component _component)
		{
			if (_component.mb_destroyed)
			{
				return;
			}
			DisableComponent(_component);
			MonoBehaviour behaviour = _component as MonoBehaviour;
			if ((object)behaviour != null)
			{
				CoroutineScheduler.StopAll(behaviour);
			}
		}

		/// <summary>Start for every component enabled since, before its first Update.</summary>
		internal static void RunPendingStarts()
		{
			while (s_pendingStart.Count > 0)
			{
				Component[] pending = s_pendingStart.ToArray();
				s_pendingStart.Clear();
				foreach (Component component in pending)
				{
					component.mb_startQueued = false;
					if (component.mb_started || !component.IsRunnable())
					{
						continue;
					}
					component.mb_started = true;
					Messenger.Call(component, MessageTable.Get(component.GetType()).m_start);
				}
			}
		}

		// ---- Destruction ----

		internal static void ScheduleDestroy(Object _object, float _delay)
		{
			s_pendingDestroy.Add(new PendingDestroy { m_object = _object, m_time = Time.Now + _delay });
		}

		/// <summary>End of frame: destroys what Destroy asked for and is due.</summary>
		internal static void ProcessDestroys()
		{
			while (true)
			{
				List<Object> due = new List<Object>();
				for (int i = 0; i < s_pendingDestroy.Count; i++)
				{
					if (s_pendingDestroy[i].m_time <= Time.s_time + Time.k_epsilon)
					{
						due.Add(s_pendingDestroy[i].m_object);
						s_pendingDestroy.RemoveAt(i);
						i--;
					}
				}
				if (due.Count == 0)
				{
					return;
				}
				foreach (Object obj in due)
				{
					if (obj.IsAlive())
					{
						DestroyNow(obj);
					}
				}
			}
		}

		internal static void DestroyNow(Object _object)
		{
			GameObject go = _object as GameObject;
			if ((object)go != null)
			{
				DestroyGameObject(go);
				return;
			}
			Component component = _object as Component;
			if ((object)component != null)
			{
				DestroyComponent(component);
				return;
			}
			if (_object.mb_destroyed)
			{
				return;
			}
			ScriptableObject scriptable = _object as ScriptableObject;
			if ((object)scriptable != null)
			{
				MessageTable table = MessageTable.Get(scriptable.GetType());
				Messenger.Call(scriptable, table.m_onDisable);
				Messenger.Call(scriptable, table.m_onDestroy);
			}
			_object.mb_destroyed = true;
			Registry.RemoveOther(_object);
		}

		private static void DestroyComponent(Component _component)
		{
			if (_component.mb_destroyed)
			{
				return;
			}
			if (_component is Transform)
			{
				Debug.LogError("Can't destroy Transform component of '" + _component.m_gameObject.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
				return;
			}
			// Unity refuses to destroy a component that another component on the same GameObject
			// requires through RequireComponent and logs an error instead; this stub destroys it
			// regardless.
			DeactivateComponent(_component);
			if (_component.mb_awoken)
			{
				Messenger.Call(_component, MessageTable.Get(_component.GetType()).m_onDestroy);
			}
			Forget(_component);
			_component.m_gameObject.m_components.Remove(_component);
		}

		private static void DestroyGameObject(GameObject _go)
		{
			if (_go.mb_destroyed)
			{
				return;
			}
			List<GameObject> hierarchy = new List<GameObject>();
			CollectHierarchy(_go.m_transform, hierarchy);
			// OnDisable for the whole hierarchy first, then OnDestroy, as Unity.
			foreach (GameObject go in hierarchy)
			{
				foreach (Component component in go.m_components.ToArray())
				{
					DeactivateComponent(component);
				}
			}
			foreach (GameObject go in hierarchy)
			{
				foreach (Component component in go.m_components.ToArray())
				{
					if (component.mb_awoken && !component.mb_destroyed)
					{
						component.mb_awoken = false;
						Messenger.Call(component, MessageTable.Get(component.GetType()).m_onDestroy);
					}
				}
			}
			if (_go.mb_destroyed)
			{
				return;
			}
			Transform parent = _go.m_transform.m_parent;
			if ((object)parent != null)
			{
				parent.m_children.Remove(_go.m_transform);
			}
			else if (_go.m_scene != null)
			{
				_go.m_scene.m_roots.Remove(_go);
			}
			foreach (GameObject go in hierarchy)
			{
				go.mb_destroyed = true;
				go.mb_live = false;
				go.mb_activeInHierarchy = false;
				Registry.RemoveGameObject(go);
				foreach (Component component in go.m_components)
				{
					Forget(component);
				}
			}
		}

		private static void Forget(Component _component)
		{
			_component.mb_destroyed = true;
			Registry.RemoveComponent(_component);
			MonoBehaviour behaviour = _component as MonoBehaviour;
			if ((object)behaviour != null)
			{
				CoroutineScheduler.StopAll(behaviour);
				Invoker.Cancel(behaviour, null);
			}
		}

		private static void CollectHierarchy(Transform _t, List<GameObject> _result)
		{
			_result.Add(_t.m_gameObject);
			for (int i = 0; i < _t.m_children.Count; i++)
			{
				CollectHierarchy(_t.m_children[i], _result);
			}
		}

		/// <summary>Engine.Reset: destroys everything (with OnDisable/OnDestroy) and forgets pending work.</summary>
		internal static void DestroyEverything()
		{
			foreach (GameObject go in Registry.GameObjectsSnapshot())
			{
				if (!go.mb_destroyed && (object)go.m_transform.m_parent == null)
				{
					DestroyGameObject(go);
				}
			}
			foreach (GameObject go in Registry.GameObjectsSnapshot())
			{
				if (!go.mb_destroyed)
				{
					DestroyGameObject(go.RootGameObject());
				}
			}
			foreach (Object other in Registry.OthersSnapshot())
			{
				DestroyNow(other);
			}
			s_pendingStart.Clear();
			s_pendingDestroy.Clear();
			Registry.Clear();
		}
	}
}
