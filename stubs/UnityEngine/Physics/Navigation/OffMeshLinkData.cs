// Stand-in for UnityEngine.OffMeshLinkData: the link an agent is on or will take next.
namespace UnityEngine
{
	public struct OffMeshLinkData
	{
		internal bool mb_valid;
		internal bool mb_activated;
		internal Vector3 m_startPos;
		internal Vector3 m_endPos;
		internal OffMeshLink m_offMeshLink;
		internal OffMeshLinkType m_linkType;

		public bool valid { get { return mb_valid; } }
		public bool activated { get { return mb_activated; } }
		public Vector3 startPos { get { return m_startPos; } }
		public Vector3 endPos { get { return m_endPos; } }
		public OffMeshLink offMeshLink { get { return m_offMeshLink; } }
		public OffMeshLinkType linkType { get { return m_linkType; } }
	}
}
