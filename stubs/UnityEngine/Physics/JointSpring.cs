// Stand-in for UnityEngine.JointSpring: the spring values of a joint.
namespace UnityEngine
{
	public struct JointSpring
	{
		public float spring;
		public float damper;
		public float targetPosition;
	}
}
