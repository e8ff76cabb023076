// Stand-in for UnityEngine.NavMeshHit: the answer of a navigation-mesh query.
namespace UnityEngine
{
	public struct NavMeshHit
	{
		internal Vector3 m_position;
		internal Vector3 m_normal;
		internal float m_distance;
		internal int m_mask;
		internal bool mb_hit;

		public Vector3 position { get { return m_position; } set { m_position = value; } }
		public Vector3 normal { get { return m_normal; } set { m_normal = value; } }
		public float distance { get { return m_distance; } set { m_distance = value; } }
		public int mask { get { return m_mask; } set { m_mask = value; } }
		public bool hit { get { return mb_hit; } set { mb_hit = value; } }
	}
}
