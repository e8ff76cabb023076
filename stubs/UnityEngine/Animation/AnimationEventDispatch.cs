// Stand-in helper (no Unity counterpart): sends an AnimationEvent to the scripts of an object as Unity does: the method
// named functionName, public or not, taking nothing, the AnimationEvent itself, or its float, int, string or object
// parameter.
using System;
using System.Reflection;

namespace UnityEngine
{
	internal static class AnimationEventDispatch
	{
		private const BindingFlags c_flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		internal static void Send(GameObject _target, AnimationEvent _event)
		{
			if (_target == null || string.IsNullOrEmpty(_event.functionName))
			{
				return;
			}
			MonoBehaviour[] scripts = _target.GetComponents<MonoBehaviour>();
			for (int i = 0; i < scripts.Length; ++i)
			{
				MonoBehaviour script = scripts[i];
				if (script == null)
				{
					continue;
				}
				MethodInfo method = Find(script.GetType(), _event.functionName);
				// A script without a method of that name is skipped silently; when no script has
				// it, nothing is logged, unlike Unity, which logs an error that the event has no
				// receiver.
				if (method == null)
				{
					continue;
				}
				ParameterInfo[] parameters = method.GetParameters();
				object[] arguments;
				if (parameters.Length == 0)
				{
					arguments = new object[0];
				}
				else
				{
					arguments = new object[] { Argument(parameters[0].ParameterType, _event) };
				}
				try
				{
					method.Invoke(script, arguments);
				}
				catch (TargetInvocationException exception)
				{
					Debug.LogException(exception.InnerException ?? exception);
				}
			}
		}

		private static MethodInfo Find(Type _type, string _name)
		{
			for (Type type = _type; type != null && type != typeof(MonoBehaviour); type = type.BaseType)
			{
				MethodInfo[] methods = type.GetMethods(c_flags | BindingFlags.DeclaredOnly);
				for (int i = 0; i < methods.Length; ++i)
				{
					if (methods[i].Name == _name && methods[i].GetParameters().Length <= 1)
					{
						return methods[i];
					}
				}
			}
			return null;
		}

		private static object Argument(Type _type, AnimationEvent _event)
		{
			if (_type == typeof(AnimationEvent))
			{
				return _event;
			}
			if (_type == typeof(float))
			{
				return _event.floatParameter;
			}
			if (_type == typeof(int))
			{
				return _event.intParameter;
			}
			if (_type == typeof(string))
			{
				return _event.stringParameter;
			}
			if (_type.IsEnum)
			{
				return Enum.ToObject(_type, _event.intParameter);
			}
			if (_type.IsValueType)
			{
				return Activator.CreateInstance(_type);
			}
			Object reference = _event.objectReferenceParameter;
			return reference != null && _type.IsInstanceOfType(reference) ? reference : null;
		}
	}
}
