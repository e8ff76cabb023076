// Stand-in for UnityEditor.Animations.AnimatorStateTransition (host-facing): a transition of a controller, taken when
// all its conditions hold and, with hasExitTime, once the source state's normalized time has reached exitTime (each
// loop when exitTime < 1). The switch is instant; `offset` is the normalized time the destination starts at.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AnimatorStateTransition
	{
		internal readonly List<AnimatorCondition> m_conditions = new List<AnimatorCondition>();

		public AnimatorState destinationState;
		public bool hasExitTime;
		public float exitTime = 1f;
		public float duration;
		public float offset;
		public bool canTransitionToSelf = true;

		public AnimatorCondition[] conditions { get { return m_conditions.ToArray(); } }

		/// <summary>Adds a condition; answers the transition so calls can be chained.</summary>
		public AnimatorStateTransition AddCondition(AnimatorConditionMode _mode, float _threshold, string _parameter)
		{
			// Unity's AddCondition returns void.
			AnimatorCondition condition = new AnimatorCondition();
			condition.mode = _mode;
			condition.threshold = _threshold;
			condition.parameter = _parameter;
			m_conditions.Add(condition);
			return this;
		}

		/// <summary>Makes the transition wait for the given normalized exit time; answers the transition.</summary>
		public AnimatorStateTransition SetExitTime(float _exitTime)
		{
			// Unity has no SetExitTime.
			hasExitTime = true;
			exitTime = _exitTime;
			return this;
		}
	}
}
