// Stand-in for UnityEngine.NavMeshObstacle: holds its values; agents do not avoid it.
namespace UnityEngine
{
	public sealed class NavMeshObstacle : Behaviour
	{
		private bool mb_carving;
		private float m_radius = 0.5f;
		private float m_height = 2f;
		private Vector3 m_center = Vector3.zero;
		private Vector3 m_size = Vector3.one;

		public bool carving { get { return mb_carving; } set { mb_carving = value; } }
		public float radius { get { return m_radius; } set { m_radius = value; } }
		public float height { get { return m_height; } set { m_height = value; } }
		public Vector3 center { get { return m_center; } set { m_center = value; } }
		public Vector3 size { get { return m_size; } set { m_size = value; } }
	}
}
