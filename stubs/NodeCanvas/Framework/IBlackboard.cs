// Stand-in for NodeCanvas's NodeCanvas.Framework.IBlackboard: named variables read and written by tasks and game code.
namespace NodeCanvas.Framework
{
	public interface IBlackboard
	{
		T GetValue<T>(string _name);
		void SetValue(string _name, object _value);
		bool ContainsKey(string _name);
		Variable<T> GetVariable<T>(string _name);
	}
}
