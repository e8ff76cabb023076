// Stand-in for UnityEngine.JointLimits: the angle limits of a joint.
namespace UnityEngine
{
	public struct JointLimits
	{
		public float min;
		public float max;
		public float bounciness;
	}
}
