// Stand-in for Behavior Designer (namespace BehaviorDesigner.Runtime): the game only names the namespace in a `using`
// (Stadium), so this placeholder type makes the namespace exist.
namespace BehaviorDesigner.Runtime
{
	public class BehaviorTree
	{
	}
}
