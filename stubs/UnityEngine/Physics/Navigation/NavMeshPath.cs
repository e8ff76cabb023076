// Stand-in for UnityEngine.NavMeshPath: a path's corners and status (here a straight path: start and end).
namespace UnityEngine
{
	public sealed class NavMeshPath
	{
		internal Vector3[] m_corners = new Vector3[0];
		internal NavMeshPathStatus m_status = NavMeshPathStatus.PathInvalid;

		public Vector3[] corners { get { return (Vector3[])m_corners.Clone(); } }
		public NavMeshPathStatus status { get { return m_status; } }

		public void ClearCorners()
		{
			m_corners = new Vector3[0];
			m_status = NavMeshPathStatus.PathInvalid;
		}
	}
}
