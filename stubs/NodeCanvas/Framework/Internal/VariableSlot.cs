// Stand-in for the storage behind NodeCanvas's blackboard variables: one named value with its type. Every Variable<T>
// handed out for the name reads and writes this slot, so a Variable<T> kept by game code follows later SetValue calls.
using System;
using System.Collections.Generic;

namespace NodeCanvas.Framework.Internal
{
	internal sealed class VariableSlot
	{
		private readonly Blackboard m_board;
		private readonly int m_index;
		private readonly string m_name;
		private Type m_type;
		private object m_value;
		private readonly Dictionary<Type, object> m_views = new Dictionary<Type, object>();

		public VariableSlot(Blackboard _board, int _index, string _name, Type _type, object _value)
		{
			m_board = _board;
			m_index = _index;
			m_name = _name;
			m_type = _type;
			m_value = _value;
		}

		public int index
		{
			get { return m_index; }
		}

		public string name
		{
			get { return m_name; }
		}

		public Type type
		{
			get { return m_type; }
		}

		public object value
		{
			get { return m_value; }
		}

		// Stores the value; a value the declared type cannot hold (a HitEvent in a slot first filled with a CornHitEvent)
		// widens the type to their closest common base.
		public void Set(object _value)
		{
			if (_value != null && !m_type.IsInstanceOfType(_value))
			{
				Type type = m_type;
				while (type != null && !type.IsInstanceOfType(_value))
				{
					type = type.BaseType;
				}
				m_type = type ?? typeof(object);
			}
			m_value = _value;
			m_board.OnVariableSet(this);
		}

		public T Get<T>()
		{
			return m_value is T ? (T)m_value : default(T);
		}

		// A slot can be seen as a T when a T fits in it or its values can be Ts.
		public bool CanBeSeenAs(Type _type)
		{
			return _type.IsAssignableFrom(m_type) || m_type.IsAssignableFrom(_type);
		}

		public Variable<T> GetView<T>()
		{
			object view;
			if (!m_views.TryGetValue(typeof(T), out view))
			{
				view = new Variable<T>(this);
				m_views[typeof(T)] = view;
			}
			return (Variable<T>)view;
		}
	}
}
