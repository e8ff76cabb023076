// Stand-in for UnityEngine.AnimationState: one clip of a legacy Animation with its play state (enabled, time,
// normalizedTime, speed, weight, wrapMode, layer, blendMode).
namespace UnityEngine
{
	public sealed class AnimationState : TrackedReference
	{
		internal AnimationClip m_clip;
		internal string m_name;
		// A clone made by PlayQueued/CrossFadeQueued: the state it copies, and whether it still waits for its turn.
		internal string m_sourceName;
		internal bool mb_waiting;
		internal QueueMode m_queueMode;
		internal PlayMode m_queuePlayMode;
		// Events at time 0 fire on the first advance after a (re)start.
		internal bool mb_fresh = true;

		private bool mb_enabled;
		private float m_weight;
		private WrapMode m_wrapMode;
		private float m_time;
		private float m_speed = 1f;
		private int m_layer;
		private AnimationBlendMode m_blendMode = AnimationBlendMode.Blend;

		internal AnimationState()
		{
		}

		public bool enabled
		{
			get { return mb_enabled; }
			set
			{
				if (value && !mb_enabled)
				{
					mb_fresh = true;
				}
				mb_enabled = value;
			}
		}

		public float weight { get { return m_weight; } set { m_weight = value; } }
		public WrapMode wrapMode { get { return m_wrapMode; } set { m_wrapMode = value; } }

		public float time
		{
			get { return m_time; }
			set
			{
				m_time = value;
				mb_fresh = true;
			}
		}

		public float normalizedTime
		{
			get { return length > 0f ? m_time / length : 0f; }
			set { time = value * length; }
		}

		public float speed { get { return m_speed; } set { m_speed = value; } }
		public int layer { get { return m_layer; } set { m_layer = value; } }
		public AnimationBlendMode blendMode { get { return m_blendMode; } set { m_blendMode = value; } }
		public float length { get { return m_clip != null ? m_clip.length : 0f; } }
		public AnimationClip clip { get { return m_clip; } }
		public string name { get { return m_name; } set { m_name = value; } }

		/// <summary>Advances the time by _deltaTime, sends the clip's events passed on the way and stops a clip that
		/// plays once at its end. Answers whether the state is still playing.</summary>
		internal bool Advance(float _deltaTime, GameObject _target)
		{
			float from = m_time;
			float to = m_time + _deltaTime * m_speed;
			WrapMode mode = m_wrapMode == WrapMode.Default ? WrapMode.Once : m_wrapMode;
			bool finished = false;
			if (mode == WrapMode.Once && length > 0f && to >= length)
			{
				to = length;
				finished = true;
			}
			else if (mode == WrapMode.Once && length <= 0f)
			{
				finished = true;
			}
			bool inclusive = mb_fresh;
			mb_fresh = false;
			m_time = to;
			SendEvents(from, to, inclusive, mode, _target);
			if (finished && mb_enabled)
			{
				mb_enabled = false;
				m_time = 0f;
				mb_fresh = true;
				return false;
			}
			return mb_enabled;
		}

		private void SendEvents(float _from, float _to, bool _inclusive, WrapMode _mode, GameObject _target)
		{
			if (m_clip == null || _to < _from)
			{
				return;
			}
			AnimationEvent[] events = m_clip.EventsNoCopy;
			if (events.Length == 0)
			{
				return;
			}
			float clipLength = length;
			bool wraps = (_mode == WrapMode.Loop || _mode == WrapMode.PingPong) && clipLength > 0f;
			int firstCycle = wraps ? Mathf.FloorToInt(_from / clipLength) : 0;
			int lastCycle = wraps ? Mathf.FloorToInt(_to / clipLength) : 0;
			for (int cycle = firstCycle; cycle <= lastCycle; ++cycle)
			{
				float offset = cycle * clipLength;
				for (int i = 0; i < events.Length; ++i)
				{
					float at = events[i].time + offset;
					bool after = _inclusive && cycle == firstCycle ? at >= _from : at > _from;
					if (after && at <= _to)
					{
						AnimationEvent sent = events[i].Copy();
						sent.m_animationState = this;
						AnimationEventDispatch.Send(_target, sent);
					}
				}
			}
		}
	}
}
