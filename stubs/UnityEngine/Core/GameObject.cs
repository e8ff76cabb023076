// Stand-in for UnityEngine.GameObject: its components, activation, tag and layer, Find and SendMessage.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}

	public sealed class GameObject : Object
	{
		/// <summary>The GameObject whose component is being constructed (Component's constructor reads it).</summary>
		internal static GameObject s_constructingFor;

		private static readonly Dictionary<Type, Type[]> s_requiredComponents = new Dictionary<Type, Type[]>();

		internal readonly List<Component> m_components = new List<Component>(4);
		internal Transform m_transform;
		internal bool mb_activeSelf = true;
		// Cached hierarchy state, kept by Lifecycle.Refresh: active through the parent chain; under a prefab asset;
		// under a scene being built; live = receives messages.
		internal bool mb_activeInHierarchy;
		internal bool mb_inAsset;
		internal bool mb_inBuilding;
		internal bool mb_live;
		/// <summary>Set on the root of a prefab asset (Engine.CreatePrefab): its hierarchy never receives messages.</summary>
		internal bool mb_isAsset;
		/// <summary>The scene of a root GameObject (children use their root's).</summary>
		internal SceneData m_scene;
		private string m_tag = "Untagged";
		private int m_layer;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string _name)
		{
			Init(_name, typeof(Transform), true);
		}

		public GameObject(string _name, params Type[] _components)
		{
			Type transformType = typeof(Transform);
			if (_components != null)
			{
				foreach (Type type in _components)
				{
					if (type != null && typeof(Transform).IsAssignableFrom(type))
					{
						transformType = type;
					}
				}
			}
			Init(_name, transformType, true);
			if (_components != null)
			{
				foreach (Type type in _components)
				{
					if (type != null && !typeof(Transform).IsAssignableFrom(type))
					{
						AddComponent(type);
					}
				}
			}
		}

		/// <summary>Creates a GameObject with the given transform type, inactive or not, without activation messages.</summary>
		internal GameObject(string _name, Type _transformType, bool _active, bool _refresh)
		{
			Init(_name, _transformType, _active, _refresh);
		}

		private void Init(string _name, Type _transformType, bool _active, bool _refresh = true)
		{
			name = _name;
			mb_activeSelf = _active;
			m_scene = SceneManager.CreationScene();
			m_transform = (Transform)CreateComponentRaw(_transformType);
			Registry.AddGameObject(this);
			m_scene.m_roots.Add(this);
			if (_refresh)
			{
				Lifecycle.Refresh(this);
			}
		}

		public Transform transform
		{
			get { return m_transform; }
		}

		public int layer
		{
			get { return m_layer; }
			// Any int is stored here, while Unity accepts only layers 0 to 31 and logs an error
			// for any other value.
			set { m_layer = value; }
		}

		public string tag
		{
			get { return m_tag; }
			// Any string is accepted here, while Unity rejects a tag that is not defined in the
			// Tag Manager; CompareTag likewise just compares strings, where Unity reports an
			// undefined tag as an error.
			set { m_tag = value; }
		}

		public bool CompareTag(string _tag)
		{
			return m_tag == _tag;
		}

		public bool isStatic { get; set; }

		public bool activeSelf
		{
			get { return mb_activeSelf; }
		}

		public bool activeInHierarchy
		{
			get { return mb_activeInHierarchy; }
		}

		public void SetActive(bool value)
		{
			if (mb_activeSelf == value || mb_destroyed)
			{
				return;
			}
			mb_activeSelf = value;
			Lifecycle.Refresh(this);
		}

		public Scene scene
		{
			get
			{
				SceneData data = RootGameObject().m_scene;
				return data != null ? new Scene(data.m_handle) : default(Scene);
			}
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		internal GameObject RootGameObject()
		{
			Transform t = m_transform;
			while ((object)t.m_parent != null)
			{
				t = t.m_parent;
			}
			return t.m_gameObject;
		}

		// ---- Components ----

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type _componentType)
		{
			if (_componentType == null || !typeof(Component).IsAssignableFrom(_componentType))
			{
				Debug.LogError("AddComponent asking for invalid type " + _componentType);
				return null;
			}
			if (mb_destroyed)
			{
				return null;
			}
			if (typeof(Transform).IsAssignableFrom(_componentType))
			{
				return ReplaceTransform(_componentType);
			}
			if (_componentType.IsAbstract)
			{
				Debug.LogError("Cannot add component of abstract type " + _componentType.Name + " to " + name);
				return null;
			}
			foreach (Type required in RequiredComponents(_componentType))
			{
				if (GetComponent(required) == null && !required.IsAbstract)
				{
					AddComponent(required);
				}
			}
			Component component = CreateComponentRaw(_componentType);
			if (mb_live)
			{
				Lifecycle.ActivateComponent(component);
			}
			return component;
		}

		private static Type[] RequiredComponents(Type _type)
		{
			Type[] result;
			if (!s_requiredComponents.TryGetValue(_type, out result))
			{
				List<Type> list = new List<Type>();
				foreach (RequireComponent attribute in _type.GetCustomAttributes(typeof(RequireComponent), true))
				{
					foreach (Type t in new Type[] { attribute.m_Type0, attribute.m_Type1, attribute.m_Type2 })
					{
						if (t != null && !list.Contains(t))
						{
							list.Add(t);
						}
					}
				}
				result = list.ToArray();
				s_requiredComponents[_type] = result;
			}
			return result;
		}

		/// <summary>Constructs a component as AddComponent does (constructor, field initialisers) and attaches it, with no message.</summary>
		internal Component CreateComponentRaw(Type _type)
		{
			Component component = ConstructComponent(_type);
			m_components.Add(component);
			Registry.AddComponent(component);
			return component;
		}

		private Component ConstructComponent(Type _type)
		{
			GameObject previous = s_constructingFor;
			s_constructingFor = this;
			Component component;
			try
			{
				component = (Component)Activator.CreateInstance(_type, true);
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
			finally
			{
				s_constructingFor = previous;
			}
			component.m_gameObject = this;
			return component;
		}

		/// <summary>AddComponent of a Transform type (e.g. RectTransform): replaces a plain Transform, as Unity does.</summary>
		private Component ReplaceTransform(Type _type)
		{
			Transform old = m_transform;
			if (old.GetType() == _type || !old.GetType().IsAssignableFrom(_type) || _type.IsAbstract)
			{
				return null;
			}
			Transform replacement = (Transform)ConstructComponent(_type);
			replacement.TakeOver(old);
			m_components[0] = replacement;
			m_transform = replacement;
			old.mb_destroyed = true;
			Registry.RemoveComponent(old);
			Registry.AddComponent(replacement);
			if (mb_live)
			{
				Lifecycle.ActivateComponent(replacement);
			}
			return replacement;
		}

		public Component GetComponent(Type _type)
		{
			for (int i = 0; i < m_components.Count; i++)
			{
				if (_type.IsInstanceOfType(m_components[i]))
				{
					return m_components[i];
				}
			}
			return null;
		}

		public T GetComponent<T>()
		{
			for (int i = 0; i < m_components.Count; i++)
			{
				if (m_components[i] is T)
				{
					return (T)(object)m_components[i];
				}
			}
			return default(T);
		}

		public Component GetComponent(string _type)
		{
			for (int i = 0; i < m_components.Count; i++)
			{
				Type type = m_components[i].GetType();
				if (type.Name == _type || type.FullName == _type)
				{
					return m_components[i];
				}
			}
			return null;
		}

		public Component[] GetComponents(Type _type)
		{
			List<Component> result = new List<Component>();
			foreach (Component component in m_components)
			{
				if (_type.IsInstanceOfType(component))
				{
					result.Add(component);
				}
			}
			return result.ToArray();
		}

		public T[] GetComponents<T>()
		{
			List<T> result = new List<T>();
			GetComponents<T>(result);
			return result.ToArray();
		}

		public void GetComponents<T>(List<T> _results)
		{
			_results.Clear();
			foreach (Component component in m_components)
			{
				if (component is T)
				{
					_results.Add((T)(object)component);
				}
			}
		}

		public Component GetComponentInChildren(Type _type)
		{
			return GetComponentInChildren(_type, false);
		}

		public Component GetComponentInChildren(Type _type, bool _includeInactive)
		{
			List<Component> found = new List<Component>();
			CollectInChildren(m_transform, _type, _includeInactive, found, true);
			return found.Count > 0 ? found[0] : null;
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool _includeInactive)
		{
			List<Component> found = new List<Component>();
			CollectInChildren(m_transform, typeof(T), _includeInactive, found, true);
			return found.Count > 0 ? (T)(object)found[0] : default(T);
		}

		public Component[] GetComponentsInChildren(Type _type)
		{
			return GetComponentsInChildren(_type, false);
		}

		public Component[] GetComponentsInChildren(Type _type, bool _includeInactive)
		{
			List<Component> found = new List<Component>();
			CollectInChildren(m_transform, _type, _includeInactive, found, false);
			return found.ToArray();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool _includeInactive)
		{
			List<T> result = new List<T>();
			GetComponentsInChildren<T>(_includeInactive, result);
			return result.ToArray();
		}

		public void GetComponentsInChildren<T>(List<T> _results)
		{
			GetComponentsInChildren<T>(false, _results);
		}

		public void GetComponentsInChildren<T>(bool _includeInactive, List<T> _results)
		{
			List<Component> found = new List<Component>();
			CollectInChildren(m_transform, typeof(T), _includeInactive, found, false);
			_results.Clear();
			foreach (Component component in found)
			{
				_results.Add((T)(object)component);
			}
		}

		/// <summary>Depth-first, self first: the components of the given type in the hierarchy under _root.</summary>
		private static bool CollectInChildren(Transform _root, Type _type, bool _includeInactive, List<Component> _found, bool _firstOnly)
		{
			GameObject go = _root.m_gameObject;
			if (!_includeInactive && !go.mb_activeInHierarchy)
			{
				return false;
			}
			foreach (Component component in go.m_components)
			{
				if (_type.IsInstanceOfType(component))
				{
					_found.Add(component);
					if (_firstOnly)
					{
						return true;
					}
				}
			}
			for (int i = 0; i < _root.m_children.Count; i++)
			{
				if (CollectInChildren(_root.m_children[i], _type, _includeInactive, _found, _firstOnly))
				{
					return true;
				}
			}
			return false;
		}

		public Component GetComponentInParent(Type _type)
		{
			if (!mb_activeInHierarchy)
			{
				return null;
			}
			for (Transform t = m_transform; (object)t != null; t = t.m_parent)
			{
				Component component = t.m_gameObject.GetComponent(_type);
				if ((object)component != null)
				{
					return component;
				}
			}
			return null;
		}

		public T GetComponentInParent<T>()
		{
			return (T)(object)GetComponentInParent(typeof(T));
		}

		public Component[] GetComponentsInParent(Type _type)
		{
			return GetComponentsInParent(_type, false);
		}

		public Component[] GetComponentsInParent(Type _type, bool _includeInactive)
		{
			List<Component> result = new List<Component>();
			for (Transform t = m_transform; (object)t != null; t = t.m_parent)
			{
				if (_includeInactive || t.m_gameObject.mb_activeInHierarchy)
				{
					result.AddRange(t.m_gameObject.GetComponents(_type));
				}
			}
			return result.ToArray();
		}

		public T[] GetComponentsInParent<T>()
		{
			return GetComponentsInParent<T>(false);
		}

		public T[] GetComponentsInParent<T>(bool _includeInactive)
		{
			Component[] found = GetComponentsInParent(typeof(T), _includeInactive);
			T[] result = new T[found.Length];
			for (int i = 0; i < found.Length; i++)
			{
				result[i] = (T)(object)found[i];
			}
			return result;
		}

		// ---- Messages ----

		public void SendMessage(string _methodName) { SendMessage(_methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string _methodName, object _value) { SendMessage(_methodName, _value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string _methodName, SendMessageOptions _options) { SendMessage(_methodName, null, _options); }

		public void SendMessage(string _methodName, object _value, SendMessageOptions _options)
		{
			bool received = mb_activeInHierarchy && Messenger.SendToComponents(this, _methodName, _value);
			ReportReceiver(received, _methodName, _options);
		}

		public void SendMessageUpwards(string _methodName) { SendMessageUpwards(_methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string _methodName, object _value) { SendMessageUpwards(_methodName, _value, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string _methodName, SendMessageOptions _options) { SendMessageUpwards(_methodName, null, _options); }

		public void SendMessageUpwards(string _methodName, object _value, SendMessageOptions _options)
		{
			bool received = false;
			for (Transform t = m_transform; (object)t != null; t = t.m_parent)
			{
				if (t.m_gameObject.mb_activeInHierarchy)
				{
					received |= Messenger.SendToComponents(t.m_gameObject, _methodName, _value);
				}
			}
			ReportReceiver(received, _methodName, _options);
		}

		public void BroadcastMessage(string _methodName) { BroadcastMessage(_methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string _methodName, object _parameter) { BroadcastMessage(_methodName, _parameter, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string _methodName, SendMessageOptions _options) { BroadcastMessage(_methodName, null, _options); }

		public void BroadcastMessage(string _methodName, object _parameter, SendMessageOptions _options)
		{
			List<GameObject> targets = new List<GameObject>();
			CollectActiveHierarchy(m_transform, targets);
			bool received = false;
			foreach (GameObject go in targets)
			{
				received |= Messenger.SendToComponents(go, _methodName, _parameter);
			}
			ReportReceiver(received, _methodName, _options);
		}

		private static void CollectActiveHierarchy(Transform _t, List<GameObject> _result)
		{
			if (!_t.m_gameObject.mb_activeInHierarchy)
			{
				return;
			}
			_result.Add(_t.m_gameObject);
			for (int i = 0; i < _t.m_children.Count; i++)
			{
				CollectActiveHierarchy(_t.m_children[i], _result);
			}
		}

		private void ReportReceiver(bool _received, string _methodName, SendMessageOptions _options)
		{
			if (!_received && _options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + _methodName + " has no receiver!");
			}
		}

		// ---- Find ----

		public static GameObject Find(string _name)
		{
			if (_name == null)
			{
				return null;
			}
			if (_name.IndexOf('/') >= 0)
			{
				return FindByPath(_name);
			}
			foreach (GameObject go in Registry.GameObjects())
			{
				if (go.IsFindable() && go.name == _name)
				{
					return go;
				}
			}
			return null;
		}

		private static GameObject FindByPath(string _path)
		{
			bool fromRoot = _path.StartsWith("/");
			string[] parts = _path.Trim('/').Split('/');
			foreach (GameObject go in Registry.GameObjects())
			{
				if (!go.IsFindable() || go.name != parts[parts.Length - 1])
				{
					continue;
				}
				Transform t = go.m_transform;
				bool match = true;
				for (int i = parts.Length - 2; i >= 0 && match; i--)
				{
					t = t.m_parent;
					match = (object)t != null && t.m_gameObject.name == parts[i];
				}
				if (match && (!fromRoot || (object)t.m_parent == null))
				{
					return go;
				}
			}
			return null;
		}

		/// <summary>Active in a scene (not a prefab asset): what Find and FindObjectsOfType answer.</summary>
		internal bool IsFindable()
		{
			return mb_activeInHierarchy && !mb_inAsset && !mb_destroyed;
		}

		public static GameObject FindWithTag(string _tag)
		{
			return FindGameObjectWithTag(_tag);
		}

		public static GameObject FindGameObjectWithTag(string _tag)
		{
			// An undefined tag just finds nothing here, while Unity throws for a tag that is not
			// defined in the Tag Manager; the same holds for FindGameObjectsWithTag.
			foreach (GameObject go in Registry.GameObjects())
			{
				if (go.IsFindable() && go.m_tag == _tag)
				{
					return go;
				}
			}
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag(string _tag)
		{
			List<GameObject> result = new List<GameObject>();
			foreach (GameObject go in Registry.GameObjects())
			{
				if (go.IsFindable() && go.m_tag == _tag)
				{
					result.Add(go);
				}
			}
			return result.ToArray();
		}
	}
}
