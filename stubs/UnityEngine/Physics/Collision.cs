// Stand-in for UnityEngine.Collision: the argument of OnCollisionEnter/Stay/Exit, seen from one side of the pair.
namespace UnityEngine
{
	public class Collision
	{
		internal Collider m_collider;
		internal Rigidbody m_rigidbody;
		internal Vector3 m_relativeVelocity;
		internal Vector3 m_impulse;
		internal ContactPoint[] m_contacts;

		public Collider collider { get { return m_collider; } }
		public Rigidbody rigidbody { get { return m_rigidbody; } }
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
		public GameObject gameObject
		{
			get
			{
				Rigidbody body = rigidbody;
				if (body != null)
				{
					return body.gameObject;
				}
				return m_collider != null ? m_collider.gameObject : null;
			}
		}
		public Vector3 relativeVelocity { get { return m_relativeVelocity; } }
		public Vector3 impulse { get { return m_impulse; } }
		/// <summary>
		/// Every read returns the same stored array, so changes to it stick; Unity builds a new
		/// array on each read.
		/// </summary>
		public ContactPoint[] contacts { get { return m_contacts; } }
	}
}
