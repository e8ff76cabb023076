// Stand-in for UnityEngine.AnimationEvent: a call a clip makes at a time (functionName and one parameter); the legacy
// Animation sends it to its object when the playing clip passes that time.
namespace UnityEngine
{
	public sealed class AnimationEvent
	{
		private float m_time;
		private string m_functionName = string.Empty;
		private string m_stringParameter = string.Empty;
		private float m_floatParameter;
		private int m_intParameter;
		private Object m_objectReferenceParameter;
		internal AnimationState m_animationState;

		public float time { get { return m_time; } set { m_time = value; } }
		public string functionName { get { return m_functionName; } set { m_functionName = value; } }
		public string stringParameter { get { return m_stringParameter; } set { m_stringParameter = value; } }
		public float floatParameter { get { return m_floatParameter; } set { m_floatParameter = value; } }
		public int intParameter { get { return m_intParameter; } set { m_intParameter = value; } }
		public Object objectReferenceParameter { get { return m_objectReferenceParameter; } set { m_objectReferenceParameter = value; } }
		public AnimationState animationState { get { return m_animationState; } }

		internal AnimationEvent Copy()
		{
			AnimationEvent copy = new AnimationEvent();
			copy.m_time = m_time;
			copy.m_functionName = m_functionName;
			copy.m_stringParameter = m_stringParameter;
			copy.m_floatParameter = m_floatParameter;
			copy.m_intParameter = m_intParameter;
			copy.m_objectReferenceParameter = m_objectReferenceParameter;
			return copy;
		}
	}
}
