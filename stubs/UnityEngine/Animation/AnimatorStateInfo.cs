// Stand-in for UnityEngine.AnimatorStateInfo: the state a layer of an Animator is in and how far it has played.
namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		internal int m_fullPathHash;
		internal int m_shortNameHash;
		internal int m_tagHash;
		internal float m_length;
		internal bool mb_loop;
		internal float m_speed;
		internal float m_speedMultiplier;
		internal float m_normalizedTime;

		public int fullPathHash { get { return m_fullPathHash; } }
		public int shortNameHash { get { return m_shortNameHash; } }
		/// <summary>Obsolete in Unity 5, where it answers the full path hash.</summary>
		public int nameHash { get { return m_fullPathHash; } }
		public int tagHash { get { return m_tagHash; } }
		/// <summary>The state's duration in seconds at its speed.</summary>
		public float length { get { return m_length; } }
		public bool loop { get { return mb_loop; } }
		public float speed { get { return m_speed; } }
		public float speedMultiplier { get { return m_speedMultiplier; } }
		/// <summary>Whole part: the loops done; fraction: the progress in the current loop.</summary>
		public float normalizedTime { get { return m_normalizedTime; } }

		public bool IsName(string _name)
		{
			int hash = Animator.StringToHash(_name);
			return hash == m_fullPathHash || hash == m_shortNameHash;
		}

		public bool IsTag(string _tag)
		{
			return Animator.StringToHash(_tag) == m_tagHash;
		}
	}
}
