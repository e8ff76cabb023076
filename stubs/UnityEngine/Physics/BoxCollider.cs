// Stand-in for UnityEngine.BoxCollider: an oriented box (center, size) in the transform's space.
namespace UnityEngine
{
	public class BoxCollider : Collider
	{
		private Vector3 m_center = Vector3.zero;
		private Vector3 m_size = Vector3.one;

		public Vector3 center { get { return m_center; } set { m_center = value; } }
		public Vector3 size { get { return m_size; } set { m_size = value; } }

		internal override PhysicsShape GetShape()
		{
			Transform t = transform;
			Vector3 scale = t.lossyScale;
			Vector3 half = new Vector3(m_size.x * scale.x, m_size.y * scale.y, m_size.z * scale.z) * 0.5f;
			return PhysicsShape.Box(t.TransformPoint(m_center), t.rotation, half);
		}
	}
}
