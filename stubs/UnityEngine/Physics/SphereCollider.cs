// Stand-in for UnityEngine.SphereCollider: a sphere (center, radius) scaled by the largest axis of the transform's scale.
namespace UnityEngine
{
	public class SphereCollider : Collider
	{
		private Vector3 m_center = Vector3.zero;
		private float m_radius = 0.5f;

		public Vector3 center { get { return m_center; } set { m_center = value; } }
		public float radius { get { return m_radius; } set { m_radius = value; } }

		internal override PhysicsShape GetShape()
		{
			Transform t = transform;
			Vector3 scale = t.lossyScale;
			float factor = MaxAbs(MaxAbs(scale.x, scale.y), scale.z);
			return PhysicsShape.Sphere(t.TransformPoint(m_center), m_radius * factor);
		}
	}
}
