// Stand-in for UnityEngine.Object: name, instance id, Destroy/DestroyImmediate, DontDestroyOnLoad, Instantiate,
// FindObjectOfType(s) and the comparison operators that make a destroyed object equal null.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Flags]
	public enum HideFlags
	{
		None = 0,
		HideInHierarchy = 1,
		HideInInspector = 2,
		DontSaveInEditor = 4,
		NotEditable = 8,
		DontSaveInBuild = 16,
		DontUnloadUnusedAsset = 32,
		DontSave = 52,
		HideAndDontSave = 61
	}

	public class Object
	{
		private static int s_nextInstanceID = 0;

		private int m_instanceID;
		private string m_name = "";
		internal bool mb_destroyed;

		public Object()
		{
			m_instanceID = NewInstanceID();
		}

		internal static int NewInstanceID()
		{
			s_nextInstanceID -= 2;
			return s_nextInstanceID;
		}

		internal Object MemberwiseCopy()
		{
			return (Object)MemberwiseClone();
		}

		internal void SetNewInstanceID()
		{
			m_instanceID = NewInstanceID();
		}

		public HideFlags hideFlags { get; set; }

		public string name
		{
			get
			{
				Component component = this as Component;
				if ((object)component != null && (object)component.m_gameObject != null)
				{
					return component.m_gameObject.name;
				}
				return m_name;
			}
			set
			{
				Component component = this as Component;
				if ((object)component != null && (object)component.m_gameObject != null)
				{
					component.m_gameObject.name = value;
					return;
				}
				m_name = value;
			}
		}

		public int GetInstanceID()
		{
			return m_instanceID;
		}

		/// <summary>False once destroyed (and for a component never added to a GameObject), as Unity's native side.</summary>
		internal virtual bool IsAlive()
		{
			return !mb_destroyed;
		}

		public override int GetHashCode()
		{
			return m_instanceID;
		}

		public override bool Equals(object _other)
		{
			Object rhs = _other as Object;
			if ((object)rhs == null && _other != null)
			{
				return false;
			}
			return CompareBaseObjects(this, rhs);
		}

		public override string ToString()
		{
			return name + " (" + GetType().ToString() + ")";
		}

		private static bool CompareBaseObjects(Object _lhs, Object _rhs)
		{
			bool lhsNull = (object)_lhs == null;
			bool rhsNull = (object)_rhs == null;
			if (lhsNull && rhsNull)
			{
				return true;
			}
			if (rhsNull)
			{
				return !_lhs.IsAlive();
			}
			if (lhsNull)
			{
				return !_rhs.IsAlive();
			}
			return ReferenceEquals(_lhs, _rhs);
		}

		public static bool operator ==(Object _x, Object _y)
		{
			return CompareBaseObjects(_x, _y);
		}

		public static bool operator !=(Object _x, Object _y)
		{
			return !CompareBaseObjects(_x, _y);
		}

		public static implicit operator bool(Object _exists)
		{
			return !CompareBaseObjects(_exists, null);
		}

		// ---- Destruction ----

		public static void Destroy(Object _obj)
		{
			Destroy(_obj, 0f);
		}

		public static void Destroy(Object _obj, float _t)
		{
			if ((object)_obj == null || !_obj.IsAlive())
			{
				return;
			}
			Lifecycle.ScheduleDestroy(_obj, _t);
		}

		public static void DestroyImmediate(Object _obj)
		{
			DestroyImmediate(_obj, false);
		}

		public static void DestroyImmediate(Object _obj, bool _allowDestroyingAssets)
		{
			if ((object)_obj == null || !_obj.IsAlive())
			{
				return;
			}
			// _allowDestroyingAssets is ignored here, so an asset is destroyed like any other
			// object, while Unity refuses to destroy an asset unless that flag is true.
			Lifecycle.DestroyNow(_obj);
		}

		public static void DontDestroyOnLoad(Object _target)
		{
			if ((object)_target == null || !_target.IsAlive())
			{
				return;
			}
			GameObject go = _target as GameObject;
			if ((object)go == null)
			{
				Component component = _target as Component;
				if ((object)component == null)
				{
					return;
				}
				go = component.gameObject;
			}
			if ((object)go.transform.parent != null)
			{
				Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
				return;
			}
			SceneManagement.SceneManager.MoveToDontDestroyOnLoad(go);
		}

		// ---- Instantiate ----

		public static Object Instantiate(Object _original)
		{
			return Cloner.Instantiate(_original, null, false, false, Vector3.zero, Quaternion.identity);
		}

		public static Object Instantiate(Object _original, Transform _parent)
		{
			return Cloner.Instantiate(_original, _parent, false, false, Vector3.zero, Quaternion.identity);
		}

		public static Object Instantiate(Object _original, Transform _parent, bool _instantiateInWorldSpace)
		{
			return Cloner.Instantiate(_original, _parent, _instantiateInWorldSpace, false, Vector3.zero, Quaternion.identity);
		}

		public static Object Instantiate(Object _original, Vector3 _position, Quaternion _rotation)
		{
			return Cloner.Instantiate(_original, null, false, true, _position, _rotation);
		}

		public static Object Instantiate(Object _original, Vector3 _position, Quaternion _rotation, Transform _parent)
		{
			return Cloner.Instantiate(_original, _parent, false, true, _position, _rotation);
		}

		public static T Instantiate<T>(T _original) where T : Object
		{
			return (T)Instantiate((Object)_original);
		}

		public static T Instantiate<T>(T _original, Transform _parent) where T : Object
		{
			return (T)Instantiate((Object)_original, _parent);
		}

		public static T Instantiate<T>(T _original, Transform _parent, bool _worldPositionStays) where T : Object
		{
			return (T)Instantiate((Object)_original, _parent, _worldPositionStays);
		}

		public static T Instantiate<T>(T _original, Vector3 _position, Quaternion _rotation) where T : Object
		{
			return (T)Instantiate((Object)_original, _position, _rotation);
		}

		public static T Instantiate<T>(T _original, Vector3 _position, Quaternion _rotation, Transform _parent) where T : Object
		{
			return (T)Instantiate((Object)_original, _position, _rotation, _parent);
		}

		// ---- Find ----

		public static Object FindObjectOfType(Type _type)
		{
			Object[] found = FindObjectsOfType(_type);
			return found.Length > 0 ? found[0] : null;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object[] FindObjectsOfType(Type _type)
		{
			List<Object> result = new List<Object>();
			Registry.CollectLiveObjects(_type, result);
			return result.ToArray();
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<Object> found = new List<Object>();
			Registry.CollectLiveObjects(typeof(T), found);
			T[] result = new T[found.Count];
			for (int i = 0; i < found.Count; i++)
			{
				result[i] = (T)found[i];
			}
			return result;
		}
	}
}
