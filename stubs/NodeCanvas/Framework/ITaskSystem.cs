// Stand-in for NodeCanvas's NodeCanvas.Framework.ITaskSystem: what owns a task (here the BehaviourTree), handed to Task.OnValidate.
using UnityEngine;

namespace NodeCanvas.Framework
{
	public interface ITaskSystem
	{
		Component agent { get; }
		IBlackboard blackboard { get; }
	}
}
