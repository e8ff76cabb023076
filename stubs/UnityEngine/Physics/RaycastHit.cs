// Stand-in for UnityEngine.RaycastHit: what a physics query hit (point, normal, distance, collider, transform, rigidbody).
namespace UnityEngine
{
	/// <summary>
	/// Unlike Unity's RaycastHit, this stub has no triangleIndex, textureCoord or
	/// barycentricCoordinate.
	/// </summary>
	public struct RaycastHit
	{
		internal Vector3 m_point;
		internal Vector3 m_normal;
		internal float m_distance;
		internal Collider m_collider;

		public Vector3 point { get { return m_point; } set { m_point = value; } }
		public Vector3 normal { get { return m_normal; } set { m_normal = value; } }
		public float distance { get { return m_distance; } set { m_distance = value; } }
		public Collider collider { get { return m_collider; } }
		public Transform transform
		{
			get
			{
				Rigidbody body = rigidbody;
				if (body != null)
				{
					return body.transform;
				}
				return m_collider != null ? m_collider.transform : null;
			}
		}
		public Rigidbody rigidbody { get { return m_collider != null ? m_collider.attachedRigidbody : null; } }
	}
}
