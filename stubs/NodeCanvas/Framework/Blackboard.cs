// Stand-in for NodeCanvas's NodeCanvas.Framework.Blackboard: the component holding an agent's named variables.
// The graph editor declares variables in the real package; here a scene builder or a test declares them with SetValue
// (SetValue(name, null) declares an empty variable that any reference type can fill, as NPC_LookAt's "LookAtTarget" needs).
// As NodeCanvas serializes its variables, Instantiate gives a clone a copy of them, with the values that are Unity
// objects of the cloned hierarchy pointing to the clone's own: the engine copies the serialized names and Unity-object
// values (and the id of the variables' table), and the clone takes the other values from the original's table.
using System;
using System.Collections.Generic;
using UnityEngine;
using NodeCanvas.Framework.Internal;
using Object = UnityEngine.Object;

namespace NodeCanvas.Framework
{
	public class Blackboard : MonoBehaviour, IBlackboard
	{
		private static readonly Dictionary<int, WeakReference<Blackboard>> s_boards = new Dictionary<int, WeakReference<Blackboard>>();
		private static int s_lastId;

		// The serialized form: each variable's name and Unity-object value (null when it holds something else).
		[SerializeField]
		private List<string> m_names = new List<string>();
		[SerializeField]
		private List<Object> m_objectValues = new List<Object>();
		[SerializeField]
		private int m_variablesId;

		private Dictionary<string, VariableSlot> m_variables;

		private Dictionary<string, VariableSlot> variables
		{
			get
			{
				if (m_variables == null)
				{
					Load();
				}
				return m_variables;
			}
		}

		public T GetValue<T>(string _name)
		{
			VariableSlot slot;
			if (variables.TryGetValue(_name, out slot))
			{
				return slot.Get<T>();
			}
			return default(T);
		}

		// Sets the variable, creating it (typed after the value) when missing.
		public void SetValue(string _name, object _value)
		{
			VariableSlot slot;
			if (variables.TryGetValue(_name, out slot))
			{
				slot.Set(_value);
			}
			else
			{
				Add(_name, _value != null ? _value.GetType() : typeof(object), _value);
			}
		}

		public bool ContainsKey(string _name)
		{
			return variables.ContainsKey(_name);
		}

		// The variable seen as a T, or null when there is none of that name or it cannot hold a T.
		public Variable<T> GetVariable<T>(string _name)
		{
			VariableSlot slot;
			if (variables.TryGetValue(_name, out slot) && slot.CanBeSeenAs(typeof(T)))
			{
				return slot.GetView<T>();
			}
			return null;
		}

		internal void OnVariableSet(VariableSlot _slot)
		{
			m_objectValues[_slot.index] = _slot.value as Object;
		}

		private void Add(string _name, Type _type, object _value)
		{
			m_variables[_name] = new VariableSlot(this, m_names.Count, _name, _type, _value);
			m_names.Add(_name);
			m_objectValues.Add(_value as Object);
		}

		// Builds the variables: none for a new board, a copy of the original's for a clone.
		private void Load()
		{
			m_variables = new Dictionary<string, VariableSlot>();
			List<string> names = m_names;
			List<Object> objectValues = m_objectValues;
			m_names = new List<string>();
			m_objectValues = new List<Object>();
			WeakReference<Blackboard> reference;
			Blackboard original;
			if (m_variablesId != 0 && s_boards.TryGetValue(m_variablesId, out reference) && reference.TryGetTarget(out original)
				&& !ReferenceEquals(original, this) && original.m_variables != null)
			{
				for (int i = 0; i < names.Count; i++)
				{
					VariableSlot source;
					if (original.m_variables.TryGetValue(names[i], out source))
					{
						Add(names[i], source.type, source.value is Object ? objectValues[i] : source.value);
					}
				}
			}
			m_variablesId = ++s_lastId;
			s_boards[m_variablesId] = new WeakReference<Blackboard>(this);
		}

		private void Awake()
		{
			if (m_variables == null)
			{
				Load();
			}
		}

		private void OnDestroy()
		{
			if (m_variables != null)
			{
				s_boards.Remove(m_variablesId);
			}
		}
	}
}
