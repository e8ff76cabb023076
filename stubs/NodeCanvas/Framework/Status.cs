// Stand-in for NodeCanvas's NodeCanvas.Framework.Status: the state a behaviour-tree node or an action reports.
namespace NodeCanvas.Framework
{
	public enum Status
	{
		Failure = 0,
		Success = 1,
		Running = 2,
		Resting = 3
	}
}
