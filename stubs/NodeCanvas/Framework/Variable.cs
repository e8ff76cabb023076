// Stand-in for NodeCanvas's NodeCanvas.Framework.Variable<T>: a blackboard variable seen as a T (Blackboard.GetVariable<T>).
using NodeCanvas.Framework.Internal;

namespace NodeCanvas.Framework
{
	public class Variable<T>
	{
		private readonly VariableSlot m_slot;

		internal Variable(VariableSlot _slot)
		{
			m_slot = _slot;
		}

		public string name
		{
			get { return m_slot.name; }
		}

		public T value
		{
			get { return m_slot.Get<T>(); }
			set { m_slot.Set(value); }
		}
	}
}
