// Stand-in for UnityEngine.MeshCollider: collides as the box bounding its mesh's vertices (sharedMesh, convex).
namespace UnityEngine
{
	public class MeshCollider : Collider
	{
		private Mesh m_sharedMesh;
		private bool mb_convex;

		public Mesh sharedMesh { get { return m_sharedMesh; } set { m_sharedMesh = value; } }
		public bool convex { get { return mb_convex; } set { mb_convex = value; } }

		/// <summary>
		/// Unity collides with the mesh itself; this stub ignores convex and uses the vertices'
		/// bounding box.
		/// </summary>
		internal override PhysicsShape GetShape()
		{
			Transform t = transform;
			Vector3 min = Vector3.zero;
			Vector3 max = Vector3.zero;
			Vector3[] vertices = m_sharedMesh != null ? m_sharedMesh.vertices : null;
			if (vertices != null && vertices.Length > 0)
			{
				min = vertices[0];
				max = vertices[0];
				for (int i = 1; i < vertices.Length; ++i)
				{
					min = Vector3.Min(min, vertices[i]);
					max = Vector3.Max(max, vertices[i]);
				}
			}
			Vector3 scale = t.lossyScale;
			Vector3 size = max - min;
			Vector3 half = new Vector3(size.x * scale.x, size.y * scale.y, size.z * scale.z) * 0.5f;
			return PhysicsShape.Box(t.TransformPoint((min + max) * 0.5f), t.rotation, half);
		}
	}
}
