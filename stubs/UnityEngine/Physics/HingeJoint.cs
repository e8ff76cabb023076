// Stand-in for UnityEngine.HingeJoint: holds its spring and limits; no joint is simulated.
namespace UnityEngine
{
	public class HingeJoint : Joint
	{
		private bool mb_useSpring;
		private JointSpring m_spring;
		private bool mb_useLimits;
		private JointLimits m_limits;

		public bool useSpring { get { return mb_useSpring; } set { mb_useSpring = value; } }
		public JointSpring spring { get { return m_spring; } set { m_spring = value; } }
		public bool useLimits { get { return mb_useLimits; } set { mb_useLimits = value; } }
		public JointLimits limits { get { return m_limits; } set { m_limits = value; } }
	}
}
