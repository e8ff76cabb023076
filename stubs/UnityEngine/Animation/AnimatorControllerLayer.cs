// Stand-in for UnityEditor.Animations.AnimatorControllerLayer (host-facing): a layer of a controller, its states
// (the first added is the default one unless defaultState is set) and its any-state transitions.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AnimatorControllerLayer
	{
		internal readonly List<AnimatorState> m_states = new List<AnimatorState>();
		internal readonly List<AnimatorStateTransition> m_anyStateTransitions = new List<AnimatorStateTransition>();

		private readonly string m_name;

		public float defaultWeight;
		public AnimatorState defaultState;

		internal AnimatorControllerLayer(string _name, float _defaultWeight)
		{
			m_name = _name;
			defaultWeight = _defaultWeight;
		}

		public string name { get { return m_name; } }

		public AnimatorState[] states { get { return m_states.ToArray(); } }
		public AnimatorStateTransition[] anyStateTransitions { get { return m_anyStateTransitions.ToArray(); } }

		internal AnimatorState FindState(int _hash)
		{
			for (int i = 0; i < m_states.Count; ++i)
			{
				if (m_states[i].fullPathHash == _hash || m_states[i].nameHash == _hash)
				{
					return m_states[i];
				}
			}
			return null;
		}

		internal AnimatorState FindState(string _name)
		{
			for (int i = 0; i < m_states.Count; ++i)
			{
				if (m_states[i].name == _name)
				{
					return m_states[i];
				}
			}
			return null;
		}
	}
}
