// Stand-in for UnityEngine.AnimatorControllerParameter: a parameter of an animator controller (name, type, defaults).
namespace UnityEngine
{
	/// <summary>
	/// Equality here is by reference, unlike Unity's class, which compares the name, type and
	/// defaults.
	/// </summary>
	public class AnimatorControllerParameter
	{
		private string m_name = string.Empty;
		private AnimatorControllerParameterType m_type = AnimatorControllerParameterType.Float;
		private float m_defaultFloat;
		private int m_defaultInt;
		private bool mb_defaultBool;

		public string name { get { return m_name; } set { m_name = value; } }
		public int nameHash { get { return Animator.StringToHash(m_name); } }
		public AnimatorControllerParameterType type { get { return m_type; } set { m_type = value; } }
		public float defaultFloat { get { return m_defaultFloat; } set { m_defaultFloat = value; } }
		public int defaultInt { get { return m_defaultInt; } set { m_defaultInt = value; } }
		public bool defaultBool { get { return mb_defaultBool; } set { mb_defaultBool = value; } }

		internal AnimatorControllerParameter Copy()
		{
			return (AnimatorControllerParameter)MemberwiseClone();
		}
	}
}
