// Stand-in for UnityEditor.Animations.AnimatorConditionMode (host-facing, for building controllers): how a transition's
// condition tests its parameter.
namespace UnityEngine
{
	public enum AnimatorConditionMode
	{
		/// <summary>The bool or trigger is set.</summary>
		If = 1,
		/// <summary>The bool is not set.</summary>
		IfNot = 2,
		Greater = 3,
		Less = 4,
		Equals = 6,
		NotEqual = 7
	}
}
