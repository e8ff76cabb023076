// Stand-in for UnityEngine.CapsuleCollider: a capsule (center, radius, height, direction 0=X 1=Y 2=Z) in the transform's space.
namespace UnityEngine
{
	public class CapsuleCollider : Collider
	{
		private Vector3 m_center = Vector3.zero;
		private float m_radius = 0.5f;
		private float m_height = 2f;
		private int m_direction = 1;

		public Vector3 center { get { return m_center; } set { m_center = value; } }
		public float radius { get { return m_radius; } set { m_radius = value; } }
		public float height { get { return m_height; } set { m_height = value; } }
		public int direction { get { return m_direction; } set { m_direction = value; } }

		internal override PhysicsShape GetShape()
		{
			Transform t = transform;
			Vector3 scale = t.lossyScale;
			Vector3 localAxis;
			float axisScale;
			float radiusScale;
			if (m_direction == 0)
			{
				localAxis = Vector3.right;
				axisScale = Mathf.Abs(scale.x);
				radiusScale = MaxAbs(scale.y, scale.z);
			}
			else if (m_direction == 2)
			{
				localAxis = Vector3.forward;
				axisScale = Mathf.Abs(scale.z);
				radiusScale = MaxAbs(scale.x, scale.y);
			}
			else
			{
				localAxis = Vector3.up;
				axisScale = Mathf.Abs(scale.y);
				radiusScale = MaxAbs(scale.x, scale.z);
			}
			float worldRadius = m_radius * radiusScale;
			float halfSegment = Mathf.Max(0f, m_height * axisScale * 0.5f - worldRadius);
			Vector3 worldCenter = t.TransformPoint(m_center);
			Vector3 worldAxis = t.rotation * localAxis;
			return PhysicsShape.Capsule(worldCenter - worldAxis * halfSegment, worldCenter + worldAxis * halfSegment, worldRadius);
		}
	}
}
