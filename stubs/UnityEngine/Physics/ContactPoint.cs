// Stand-in for UnityEngine.ContactPoint: one contact of a Collision (point, normal pointing towards thisCollider, both colliders).
namespace UnityEngine
{
	public struct ContactPoint
	{
		internal Vector3 m_point;
		internal Vector3 m_normal;
		internal Collider m_thisCollider;
		internal Collider m_otherCollider;

		public Vector3 point { get { return m_point; } }
		public Vector3 normal { get { return m_normal; } }
		public Collider thisCollider { get { return m_thisCollider; } }
		public Collider otherCollider { get { return m_otherCollider; } }
	}
}
