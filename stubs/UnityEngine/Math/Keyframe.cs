// Stand-in for UnityEngine.Keyframe: one key of an AnimationCurve (time, value, in/out tangents).
namespace UnityEngine
{
	/// <summary>
	/// Unlike Unity's Keyframe, this stub holds no tangent weights or weighted mode.
	/// </summary>
	public struct Keyframe
	{
		private float m_Time;
		private float m_Value;
		private float m_InTangent;
		private float m_OutTangent;

		public Keyframe(float _time, float _value)
		{
			m_Time = _time;
			m_Value = _value;
			m_InTangent = 0f;
			m_OutTangent = 0f;
		}

		public Keyframe(float _time, float _value, float _inTangent, float _outTangent)
		{
			m_Time = _time;
			m_Value = _value;
			m_InTangent = _inTangent;
			m_OutTangent = _outTangent;
		}

		public float time
		{
			get { return m_Time; }
			set { m_Time = value; }
		}

		public float value
		{
			get { return m_Value; }
			set { m_Value = value; }
		}

		public float inTangent
		{
			get { return m_InTangent; }
			set { m_InTangent = value; }
		}

		public float outTangent
		{
			get { return m_OutTangent; }
			set { m_OutTangent = value; }
		}
	}
}
