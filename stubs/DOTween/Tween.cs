// Stand-in for DOTween's DG.Tweening.Tween: a value moving over time, run by the hidden updater each frame
// (Time.deltaTime). It starts on the first update, plays `loops` loops (-1: forever) of `duration` seconds (or, speed
// based, of length / speed seconds) shaped by its ease, then calls OnComplete and is removed. A tween whose target
// has been destroyed is removed silently.
using DG.Tweening.Core;

namespace DG.Tweening
{
	public abstract class Tween
	{
		public object target;

		internal float m_duration;
		internal bool mb_speedBased;
		internal int m_loops = 1;
		internal LoopType m_loopType = LoopType.Restart;
		internal Ease m_ease = Ease.OutQuad;
		internal TweenCallback m_onComplete;

		private bool mb_started;
		private bool mb_completed;
		private float m_elapsed;
		private int m_createdFrame;

		protected Tween()
		{
			m_createdFrame = UnityEngine.Time.frameCount;
			TweenUpdater.Add(this);
		}

		// Length of one loop's change, for speed-based tweens (duration then holds the speed).
		internal abstract float ChangeLength();

		// Reads the start values from the target, once, before the first step.
		internal abstract void Startup();

		// Puts the target at the eased position `_position` (0..1) of loop `_loop`.
		internal abstract void Apply(float _position, int _loop);

		// One frame; false once the tween has completed or lost its target.
		internal bool Step(float _deltaTime)
		{
			UnityEngine.Object unityTarget = target as UnityEngine.Object;
			if (mb_completed || (!ReferenceEquals(unityTarget, null) && unityTarget == null))
			{
				return false;
			}
			if (!mb_started)
			{
				mb_started = true;
				Startup();
				if (mb_speedBased)
				{
					m_duration = m_duration > 0f ? ChangeLength() / m_duration : 0f;
				}
				if (UnityEngine.Time.frameCount == m_createdFrame)
				{
					return true;
				}
			}
			m_elapsed += _deltaTime;
			int loop;
			float position;
			bool completed = false;
			if (m_duration <= 0f)
			{
				loop = m_loops < 0 ? 0 : m_loops - 1;
				position = 1f;
				completed = m_loops >= 0;
			}
			else
			{
				loop = (int)(m_elapsed / m_duration);
				position = (m_elapsed - loop * m_duration) / m_duration;
				if (m_loops >= 0 && loop >= m_loops)
				{
					loop = m_loops - 1;
					position = 1f;
					completed = true;
				}
			}
			if (m_loopType == LoopType.Yoyo && loop % 2 == 1)
			{
				Apply(EaseFunctions.Evaluate(m_ease, 1f - position), 0);
			}
			else
			{
				Apply(EaseFunctions.Evaluate(m_ease, position), m_loopType == LoopType.Incremental ? loop : 0);
			}
			if (completed)
			{
				mb_completed = true;
				if (m_onComplete != null)
				{
					m_onComplete();
				}
				return false;
			}
			return true;
		}
	}
}
