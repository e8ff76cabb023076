// Stand-in for UnityEngine.AnimationClip: a clip's name, length, frame rate, wrap mode and events; it animates nothing.
// Host-facing: `length` can be set (clips are assets, so scene builders and tests give their length).
namespace UnityEngine
{
	public sealed class AnimationClip : Object
	{
		private float m_length = 1f;
		private float m_frameRate = 60f;
		private WrapMode m_wrapMode = WrapMode.Default;
		private bool mb_legacy;
		private AnimationEvent[] m_events = new AnimationEvent[0];

		public AnimationClip()
		{
			name = string.Empty;
		}

		public float length { get { return m_length; } set { m_length = Mathf.Max(0f, value); } }
		public float frameRate { get { return m_frameRate; } set { m_frameRate = value; } }
		public WrapMode wrapMode { get { return m_wrapMode; } set { m_wrapMode = value; } }
		public bool legacy { get { return mb_legacy; } set { mb_legacy = value; } }

		/// <summary>Copies of the events, sorted by time, as Unity answers them.</summary>
		public AnimationEvent[] events
		{
			get
			{
				AnimationEvent[] copies = new AnimationEvent[m_events.Length];
				for (int i = 0; i < m_events.Length; ++i)
				{
					copies[i] = m_events[i].Copy();
				}
				return copies;
			}
			set
			{
				m_events = new AnimationEvent[value != null ? value.Length : 0];
				for (int i = 0; i < m_events.Length; ++i)
				{
					m_events[i] = value[i].Copy();
				}
				SortEvents();
			}
		}

		public void AddEvent(AnimationEvent _event)
		{
			AnimationEvent[] grown = new AnimationEvent[m_events.Length + 1];
			System.Array.Copy(m_events, grown, m_events.Length);
			grown[m_events.Length] = _event.Copy();
			m_events = grown;
			SortEvents();
		}

		internal AnimationEvent[] EventsNoCopy { get { return m_events; } }

		private void SortEvents()
		{
			// OrderBy is stable: events at the same time keep their order.
			m_events = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.OrderBy(m_events, _event => _event.time));
		}
	}
}
