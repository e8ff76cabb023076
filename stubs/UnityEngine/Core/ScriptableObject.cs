// Stand-in for UnityEngine.ScriptableObject: a data object outside any scene; CreateInstance runs its Awake and OnEnable.
using System;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public ScriptableObject()
		{
			Registry.AddOther(this);
		}

		public static ScriptableObject CreateInstance(Type _type)
		{
			ScriptableObject instance = Construct(_type);
			if (instance != null)
			{
				Awaken(instance);
			}
			return instance;
		}

		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}

		internal static ScriptableObject Construct(Type _type)
		{
			if (_type == null || !typeof(ScriptableObject).IsAssignableFrom(_type) || _type.IsAbstract)
			{
				Debug.LogError("Instance of " + _type + " couldn't be created because it is not a concrete ScriptableObject.");
				return null;
			}
			try
			{
				return (ScriptableObject)Activator.CreateInstance(_type, true);
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
		}

		internal static void Awaken(ScriptableObject _instance)
		{
			MessageTable table = MessageTable.Get(_instance.GetType());
			Messenger.Call(_instance, table.m_awake);
			Messenger.Call(_instance, table.m_onEnable);
		}
	}
}
