// Stand-in for Unity's message dispatch: finds message methods by name (private ones and base classes' too), cached
// per type, and calls them, logging what they throw as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>A message method with its parameter type (null when it takes none).</summary>
	internal sealed class MessageMethod
	{
		internal readonly MethodInfo m_method;
		internal readonly Type m_parameterType;
		private Func<object, object, object> m_invoke;

		internal MessageMethod(MethodInfo _method)
		{
			m_method = _method;
			ParameterInfo[] parameters = _method.GetParameters();
			m_parameterType = parameters.Length == 1 ? parameters[0].ParameterType : null;
		}

		/// <summary>Calls the method on _target (with _value if it takes a parameter) through a compiled delegate;
		/// what the method throws comes out as it is.</summary>
		internal object Invoke(object _target, object _value)
		{
			if (m_invoke == null)
			{
				m_invoke = Compile();
			}
			return m_invoke(_target, _value);
		}

		private Func<object, object, object> Compile()
		{
			ParameterExpression target = Expression.Parameter(typeof(object), "target");
			ParameterExpression value = Expression.Parameter(typeof(object), "value");
			Expression instance = Expression.Convert(target, m_method.DeclaringType);
			Expression call = m_parameterType == null
				? Expression.Call(instance, m_method)
				: Expression.Call(instance, m_method, Expression.Convert(value, m_parameterType));
			Expression body = m_method.ReturnType == typeof(void)
				? (Expression)Expression.Block(call, Expression.Constant(null, typeof(object)))
				: Expression.Convert(call, typeof(object));
			return Expression.Lambda<Func<object, object, object>>(body, target, value).Compile();
		}
	}

	/// <summary>The message methods of one component type, looked up once.</summary>
	internal sealed class MessageTable
	{
		private static readonly Dictionary<Type, MessageTable> s_tables = new Dictionary<Type, MessageTable>();
		private const BindingFlags k_flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		private readonly Type m_type;
		private readonly Dictionary<string, MessageMethod[]> m_byName = new Dictionary<string, MessageMethod[]>();

		internal readonly MessageMethod m_awake;
		internal readonly MessageMethod m_onEnable;
		internal readonly MessageMethod m_start;
		internal readonly MessageMethod m_fixedUpdate;
		internal readonly MessageMethod m_update;
		internal readonly MessageMethod m_lateUpdate;
		internal readonly MessageMethod m_onDisable;
		internal readonly MessageMethod m_onDestroy;

		private MessageTable(Type _type)
		{
			m_type = _type;
			m_awake = Parameterless("Awake");
			m_onEnable = Parameterless("OnEnable");
			m_start = Parameterless("Start");
			m_fixedUpdate = Parameterless("FixedUpdate");
			m_update = Parameterless("Update");
			m_lateUpdate = Parameterless("LateUpdate");
			m_onDisable = Parameterless("OnDisable");
			m_onDestroy = Parameterless("OnDestroy");
		}

		internal static MessageTable Get(Type _type)
		{
			MessageTable table;
			if (!s_tables.TryGetValue(_type, out table))
			{
				table = new MessageTable(_type);
				s_tables[_type] = table;
			}
			return table;
		}

		/// <summary>The engine's own base classes declare no message: the search stops there.</summary>
		internal static bool IsCoreBase(Type _type)
		{
			return _type == null || _type == typeof(object) || _type == typeof(Object) || _type == typeof(Component)
				|| _type == typeof(Behaviour) || _type == typeof(MonoBehaviour) || _type == typeof(ScriptableObject)
				|| _type == typeof(Transform) || _type == typeof(GameObject);
		}

		/// <summary>The methods of that name taking 0 or 1 parameter, most derived first, overridden ones once.</summary>
		internal MessageMethod[] Candidates(string _name)
		{
			MessageMethod[] result;
			if (m_byName.TryGetValue(_name, out result))
			{
				return result;
			}
			List<MessageMethod> list = new List<MessageMethod>();
			HashSet<MethodInfo> seenBases = new HashSet<MethodInfo>();
			for (Type t = m_type; !IsCoreBase(t); t = t.BaseType)
			{
				foreach (MethodInfo method in t.GetMethods(k_flags))
				{
					if (method.Name != _name || method.IsGenericMethodDefinition)
					{
						continue;
					}
					ParameterInfo[] parameters = method.GetParameters();
					if (parameters.Length > 1 || (parameters.Length == 1 && parameters[0].ParameterType.IsByRef))
					{
						continue;
					}
					MethodInfo baseDefinition = method.GetBaseDefinition();
					if (!seenBases.Add(baseDefinition))
					{
						continue;
					}
					list.Add(new MessageMethod(method));
				}
			}
			result = list.ToArray();
			m_byName[_name] = result;
			return result;
		}

		internal MessageMethod Parameterless(string _name)
		{
			foreach (MessageMethod method in Candidates(_name))
			{
				if (method.m_parameterType == null)
				{
					return method;
				}
			}
			return null;
		}

		/// <summary>The method SendMessage(_name, _value) calls: one taking the value if there is one, else a parameterless one.</summary>
		internal MessageMethod FindMethod(string _name, object _value)
		{
			MessageMethod[] candidates = Candidates(_name);
			if (candidates.Length == 0)
			{
				return null;
			}
			MessageMethod parameterless = null;
			MessageMethod nullable = null;
			foreach (MessageMethod method in candidates)
			{
				Type parameterType = method.m_parameterType;
				if (parameterType == null)
				{
					if (parameterless == null)
					{
						parameterless = method;
					}
					continue;
				}
				if (_value != null && parameterType.IsInstanceOfType(_value))
				{
					return method;
				}
				if (_value == null && nullable == null && (!parameterType.IsValueType || Nullable.GetUnderlyingType(parameterType) != null))
				{
					nullable = method;
				}
			}
			return parameterless ?? nullable;
		}
	}

	/// <summary>Calls message methods; what they throw is logged (Debug.LogException) and the loop goes on, as Unity.</summary>
	internal static class Messenger
	{
		internal static void Call(Object _target, MessageMethod _method)
		{
			Call(_target, _method, null);
		}

		/// <summary>Calls the method (with _value if it takes a parameter); a returned IEnumerator runs as a coroutine.</summary>
		internal static void Call(Object _target, MessageMethod _method, object _value)
		{
			if (_method == null)
			{
				return;
			}
			object result;
			try
			{
				result = _method.Invoke(_target, _value);
			}
			catch (Exception e)
			{
				Debug.LogException(e, _target);
				return;
			}
			// Here any message method that returns an IEnumerator runs as a coroutine. Unity
			// allows this for Start but rejects Update, FixedUpdate and LateUpdate as coroutines
			// and logs an error.
			IEnumerator routine = result as IEnumerator;
			MonoBehaviour behaviour = _target as MonoBehaviour;
			if (routine != null && (object)behaviour != null)
			{
				CoroutineScheduler.Start(behaviour, routine, null);
			}
		}

		/// <summary>SendMessage to every component of a GameObject that has the method (disabled ones too, as Unity).</summary>
		internal static bool SendToComponents(GameObject _go, string _methodName, object _value)
		{
			bool received = false;
			Component[] components = _go.m_components.ToArray();
			foreach (Component component in components)
			{
				if (component.mb_destroyed)
				{
					continue;
				}
				MessageMethod method = MessageTable.Get(component.GetType()).FindMethod(_methodName, _value);
				if (method == null)
				{
					continue;
				}
				received = true;
				Call(component, method, _value);
			}
			return received;
		}

		/// <summary>Sends a parameterless message to every live component that has it (OnApplicationQuit...).</summary>
		internal static void SendToAll(string _methodName)
		{
			foreach (Component component in Registry.ComponentsSnapshot())
			{
				if (component.IsAlive() && component.m_gameObject.mb_live)
				{
					Call(component, MessageTable.Get(component.GetType()).Parameterless(_methodName));
				}
			}
		}
	}
}
