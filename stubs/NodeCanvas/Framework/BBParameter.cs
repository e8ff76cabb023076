// Stand-in for NodeCanvas's NodeCanvas.Framework.BBParameter / BBParameter<T>: a task parameter that is either its own
// value or, when `name` is set and the task's blackboard holds a variable of that name, that blackboard variable.
// The behaviour tree binds the BBParameter fields of its tasks to the owner's blackboard when it starts.
namespace NodeCanvas.Framework
{
	public abstract class BBParameter
	{
		// The blackboard variable this parameter reads and writes; empty for a plain value.
		public string name;

		internal IBlackboard m_blackboard;

		internal bool useBlackboard
		{
			get { return m_blackboard != null && !string.IsNullOrEmpty(name) && m_blackboard.ContainsKey(name); }
		}

		internal abstract object objectValue { get; }

		internal BBParameter Clone()
		{
			BBParameter copy = (BBParameter)MemberwiseClone();
			copy.m_blackboard = null;
			return copy;
		}

		public override string ToString()
		{
			if (!string.IsNullOrEmpty(name))
			{
				return "$" + name;
			}
			object value = objectValue;
			return value != null ? value.ToString() : "NULL";
		}
	}

	public class BBParameter<T> : BBParameter
	{
		private T m_value;

		public T value
		{
			get { return useBlackboard ? m_blackboard.GetValue<T>(name) : m_value; }
			set
			{
				if (useBlackboard)
				{
					m_blackboard.SetValue(name, value);
				}
				else
				{
					m_value = value;
				}
			}
		}

		internal override object objectValue
		{
			get { return value; }
		}

		public static implicit operator BBParameter<T>(T _value)
		{
			BBParameter<T> parameter = new BBParameter<T>();
			parameter.m_value = _value;
			return parameter;
		}
	}
}
