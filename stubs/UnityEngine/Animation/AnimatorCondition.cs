// Stand-in for UnityEditor.Animations.AnimatorCondition (host-facing): one condition of a transition.
namespace UnityEngine
{
	public struct AnimatorCondition
	{
		public AnimatorConditionMode mode;
		public string parameter;
		public float threshold;
	}
}
