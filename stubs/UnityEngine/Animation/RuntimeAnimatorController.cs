// Stand-in for UnityEngine.RuntimeAnimatorController: the controller an Animator plays (layers of states, transitions,
// parameters). Controllers are assets, so the stand-in adds a host-facing API for scene builders and tests to build
// one: AddParameter, AddLayer, AddState, AddTransition, AddAnyStateTransition, GetState.
using System.Collections.Generic;

namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
		internal readonly List<AnimatorControllerLayer> m_layers = new List<AnimatorControllerLayer>();
		internal readonly List<AnimatorControllerParameter> m_parameters = new List<AnimatorControllerParameter>();

		/// <summary>Host-facing: a controller with its "Base Layer" (index 0).</summary>
		public RuntimeAnimatorController()
		{
			name = string.Empty;
			m_layers.Add(new AnimatorControllerLayer("Base Layer", 1f));
		}

		public AnimatorControllerLayer[] layers { get { return m_layers.ToArray(); } }
		public AnimatorControllerParameter[] parameters { get { return m_parameters.ToArray(); } }

		/// <summary>Host-facing: adds a parameter (set its default on the answer: defaultBool, defaultFloat...).</summary>
		public AnimatorControllerParameter AddParameter(string _name, AnimatorControllerParameterType _type)
		{
			AnimatorControllerParameter parameter = new AnimatorControllerParameter();
			parameter.name = _name;
			parameter.type = _type;
			m_parameters.Add(parameter);
			return parameter;
		}

		/// <summary>Host-facing: adds a layer; answers its index.</summary>
		public int AddLayer(string _name, float _defaultWeight = 0f)
		{
			m_layers.Add(new AnimatorControllerLayer(_name, _defaultWeight));
			return m_layers.Count - 1;
		}

		/// <summary>Host-facing: adds a state to a layer; the first state of a layer is its default state.</summary>
		public AnimatorState AddState(string _name, float _length = 1f, bool _loop = false, int _layer = 0)
		{
			AnimatorControllerLayer layer = m_layers[_layer];
			AnimatorState state = new AnimatorState(_name, layer.name);
			state.length = _length;
			state.loop = _loop;
			layer.m_states.Add(state);
			if (layer.defaultState == null)
			{
				layer.defaultState = state;
			}
			return state;
		}

		public AnimatorState GetState(string _name, int _layer = 0)
		{
			return m_layers[_layer].FindState(_name);
		}

		/// <summary>Host-facing: a transition between two states of a layer (from any state when _from is null).
		/// Give it conditions (AddCondition) or an exit time (SetExitTime).</summary>
		public AnimatorStateTransition AddTransition(string _from, string _to, int _layer = 0)
		{
			AnimatorControllerLayer layer = m_layers[_layer];
			AnimatorState destination = layer.FindState(_to);
			if (destination == null)
			{
				throw new System.ArgumentException("No state named " + _to + " in layer " + layer.name);
			}
			if (_from == null)
			{
				return AddAnyStateTransition(_to, _layer);
			}
			AnimatorState source = layer.FindState(_from);
			if (source == null)
			{
				throw new System.ArgumentException("No state named " + _from + " in layer " + layer.name);
			}
			return source.AddTransition(destination);
		}

		/// <summary>Host-facing: a transition from any state of the layer to _to.</summary>
		public AnimatorStateTransition AddAnyStateTransition(string _to, int _layer = 0)
		{
			AnimatorControllerLayer layer = m_layers[_layer];
			AnimatorState destination = layer.FindState(_to);
			if (destination == null)
			{
				throw new System.ArgumentException("No state named " + _to + " in layer " + layer.name);
			}
			AnimatorStateTransition transition = new AnimatorStateTransition();
			transition.destinationState = destination;
			layer.m_anyStateTransitions.Add(transition);
			return transition;
		}
	}
}
