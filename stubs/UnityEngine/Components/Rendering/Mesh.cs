// Stand-in for UnityEngine.Mesh and MeshFilter: a mesh holds the vertex data set on it; a filter holds its mesh.
namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		private Vector3[] m_vertices = new Vector3[0];
		private Vector3[] m_normals = new Vector3[0];
		private Vector2[] m_uv = new Vector2[0];
		private Color32[] m_colors32 = new Color32[0];
		private int[] m_triangles = new int[0];

		// The filter this mesh was copied for by MeshFilter.mesh, if any.
		[System.NonSerialized] internal MeshFilter m_instanceOwner;

		public Mesh()
		{
			name = string.Empty;
		}

		// The properties answer copies, as Unity's do.
		public Vector3[] vertices
		{
			get { return (Vector3[])m_vertices.Clone(); }
			set { m_vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0]; }
		}

		public Vector3[] normals
		{
			get { return (Vector3[])m_normals.Clone(); }
			set { m_normals = value != null ? (Vector3[])value.Clone() : new Vector3[0]; }
		}

		public Vector2[] uv
		{
			get { return (Vector2[])m_uv.Clone(); }
			set { m_uv = value != null ? (Vector2[])value.Clone() : new Vector2[0]; }
		}

		public Color32[] colors32
		{
			get { return (Color32[])m_colors32.Clone(); }
			set { m_colors32 = value != null ? (Color32[])value.Clone() : new Color32[0]; }
		}

		public int[] triangles
		{
			get { return (int[])m_triangles.Clone(); }
			set { m_triangles = value != null ? (int[])value.Clone() : new int[0]; }
		}

		public int vertexCount
		{
			get { return m_vertices.Length; }
		}

		public void Clear()
		{
			m_vertices = new Vector3[0];
			m_normals = new Vector3[0];
			m_uv = new Vector2[0];
			m_colors32 = new Color32[0];
			m_triangles = new int[0];
		}

		// Flat normals are enough for a mesh that is never lit: each vertex gets the normal of the last triangle using it.
		public void RecalculateNormals()
		{
			Vector3[] normals = new Vector3[m_vertices.Length];
			for (int i = 0; i + 2 < m_triangles.Length; i += 3)
			{
				int a = m_triangles[i];
				int b = m_triangles[i + 1];
				int c = m_triangles[i + 2];
				if (a < 0 || b < 0 || c < 0 || a >= normals.Length || b >= normals.Length || c >= normals.Length)
				{
					continue;
				}
				Vector3 normal = Vector3.Cross(m_vertices[b] - m_vertices[a], m_vertices[c] - m_vertices[a]).normalized;
				normals[a] = normal;
				normals[b] = normal;
				normals[c] = normal;
			}
			m_normals = normals;
		}

		internal Mesh Copy()
		{
			Mesh copy = new Mesh();
			copy.name = name + " Instance";
			copy.m_vertices = m_vertices;
			copy.m_normals = m_normals;
			copy.m_uv = m_uv;
			copy.m_colors32 = m_colors32;
			copy.m_triangles = m_triangles;
			return copy;
		}
	}

	public sealed class MeshFilter : Component
	{
		private Mesh m_mesh;

		private MeshFilter()
		{
		}

		public Mesh sharedMesh
		{
			get { return m_mesh; }
			set { m_mesh = value; }
		}

		// As Unity: reading it gives this filter its own copy of the shared mesh (or a new empty mesh), used from then on.
		public Mesh mesh
		{
			get
			{
				if (m_mesh == null)
				{
					m_mesh = new Mesh();
					m_mesh.m_instanceOwner = this;
				}
				else if (!ReferenceEquals(m_mesh.m_instanceOwner, this))
				{
					m_mesh = m_mesh.Copy();
					m_mesh.m_instanceOwner = this;
				}
				return m_mesh;
			}
			set { m_mesh = value; }
		}
	}
}
