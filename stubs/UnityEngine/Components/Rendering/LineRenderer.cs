// Stand-in for UnityEngine.LineRenderer (Unity 5.4 API): holds its points and widths; draws nothing.
namespace UnityEngine
{
	public sealed class LineRenderer : Renderer
	{
		// Unity's new LineRenderer: two points, (0, 0, 0) and (0, 0, 1), one unit wide.
		private Vector3[] m_positions = new Vector3[] { new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 1f) };
		private float m_startWidth = 1f;
		private float m_endWidth = 1f;

		private LineRenderer()
		{
		}

		public int positionCount
		{
			get { return m_positions.Length; }
		}

		public float startWidth
		{
			get { return m_startWidth; }
		}

		public float endWidth
		{
			get { return m_endWidth; }
		}

		public void SetWidth(float _start, float _end)
		{
			m_startWidth = _start;
			m_endWidth = _end;
		}

		// Keeps the points that remain; new ones are at the origin.
		public void SetVertexCount(int _count)
		{
			Vector3[] positions = new Vector3[_count < 0 ? 0 : _count];
			for (int i = 0; i < positions.Length && i < m_positions.Length; i++)
			{
				positions[i] = m_positions[i];
			}
			m_positions = positions;
		}

		public void SetPosition(int _index, Vector3 _position)
		{
			if (_index < 0 || _index >= m_positions.Length)
			{
				Debug.LogError("LineRenderer.SetPosition index out of bounds!");
				return;
			}
			Vector3[] positions = (Vector3[])m_positions.Clone();
			positions[_index] = _position;
			m_positions = positions;
		}

		public Vector3 GetPosition(int _index)
		{
			return m_positions[_index];
		}
	}
}
