// Stand-in for NodeCanvas's NodeCanvas.Framework.ConditionTask: a condition checked by a ConditionNode; `invert` is the
// graph's "not" switch on the condition.
namespace NodeCanvas.Framework
{
	public abstract class ConditionTask : Task
	{
		public bool invert;

		protected virtual bool OnCheck()
		{
			return true;
		}

		internal bool Check()
		{
			return OnCheck() != invert;
		}
	}
}
