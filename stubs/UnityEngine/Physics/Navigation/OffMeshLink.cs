// Stand-in for UnityEngine.OffMeshLink: a link between two transforms that a NavMeshAgent walking past its start (or its
// end, when bidirectional) towards the other side steps onto.
namespace UnityEngine
{
	public sealed class OffMeshLink : Behaviour
	{
		private bool mb_activated = true;
		private bool mb_biDirectional = true;
		private int m_area;
		private float m_costOverride = -1f;
		private Transform m_startTransform;
		private Transform m_endTransform;
		[System.NonSerialized] internal NavMeshAgent m_occupant;

		public bool activated { get { return mb_activated; } set { mb_activated = value; } }
		public bool biDirectional { get { return mb_biDirectional; } set { mb_biDirectional = value; } }
		public int area { get { return m_area; } set { m_area = value; } }
		public float costOverride { get { return m_costOverride; } set { m_costOverride = value; } }
		public Transform startTransform { get { return m_startTransform; } set { m_startTransform = value; } }
		public Transform endTransform { get { return m_endTransform; } set { m_endTransform = value; } }
		public bool occupied { get { return m_occupant != null && m_occupant.isOnOffMeshLink; } }
	}
}
