// Stand-in for UnityEngine.Joint: holds its values (connectedBody, anchor, axis); no joint is simulated.
namespace UnityEngine
{
	public class Joint : Component
	{
		private Rigidbody m_connectedBody;
		private Vector3 m_anchor = Vector3.zero;
		private Vector3 m_axis = Vector3.right;

		public Rigidbody connectedBody { get { return m_connectedBody; } set { m_connectedBody = value; } }
		public Vector3 anchor { get { return m_anchor; } set { m_anchor = value; } }
		public Vector3 axis { get { return m_axis; } set { m_axis = value; } }
	}
}
