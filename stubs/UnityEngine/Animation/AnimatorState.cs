// Stand-in for UnityEditor.Animations.AnimatorState (host-facing): a state of a controller layer (name, length in
// seconds, loop, speed, tag), its transitions and the StateMachineBehaviours attached to it. Its hashes are
// Animator.StringToHash of its name and of "<layer name>.<name>".
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AnimatorState
	{
		internal readonly List<AnimatorStateTransition> m_transitions = new List<AnimatorStateTransition>();
		internal readonly List<StateMachineBehaviour> m_behaviours = new List<StateMachineBehaviour>();
		private readonly string m_name;
		private readonly int m_nameHash;
		private readonly int m_fullPathHash;

		public float length = 1f;
		public bool loop;
		public float speed = 1f;
		public string tag = string.Empty;

		internal AnimatorState(string _name, string _layerName)
		{
			m_name = _name;
			m_nameHash = Animator.StringToHash(_name);
			m_fullPathHash = Animator.StringToHash(_layerName + "." + _name);
		}

		public string name { get { return m_name; } }
		public int nameHash { get { return m_nameHash; } }
		public int fullPathHash { get { return m_fullPathHash; } }
		public AnimatorStateTransition[] transitions { get { return m_transitions.ToArray(); } }
		public StateMachineBehaviour[] behaviours { get { return m_behaviours.ToArray(); } }

		/// <summary>Attaches a behaviour (a template: each Animator gets its own copy); answers the state.</summary>
		public AnimatorState AddBehaviour(StateMachineBehaviour _behaviour)
		{
			m_behaviours.Add(_behaviour);
			return this;
		}

		public AnimatorStateTransition AddTransition(AnimatorState _destination)
		{
			AnimatorStateTransition transition = new AnimatorStateTransition();
			transition.destinationState = _destination;
			m_transitions.Add(transition);
			return transition;
		}
	}
}
