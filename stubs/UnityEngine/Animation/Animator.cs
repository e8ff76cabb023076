// Stand-in for UnityEngine.Animator: plays a RuntimeAnimatorController without animating anything. Each layer is in one
// state whose normalized time grows with time (× speed) over the state's length; its own LateUpdate message (FixedUpdate
// with AnimatePhysics) applies Play/CrossFade requests, advances time, takes at most one transition per layer (trigger
// conditions consumed) and calls the StateMachineBehaviours (each Animator has its own copies). Transitions and
// crossfades are instant (IsInTransition is false). Disabling the Animator sends its layers back to their default
// states; changing the controller also resets the parameters.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Animator : Behaviour
	{
		private sealed class LayerRuntime
		{
			public AnimatorControllerLayer m_layer;
			public AnimatorState m_state;
			public float m_normalizedTime;
			public float m_weight;
			// Whether OnStateEnter was sent for m_state.
			public bool mb_entered;
			public bool mb_hasPending;
			public AnimatorState m_pendingState;
			public float m_pendingNormalizedTime;
		}

		private sealed class ParameterValue
		{
			public AnimatorControllerParameterType m_type;
			public float m_float;
			public int m_int;
			public bool mb_bool;
		}

		private static readonly Dictionary<string, int> s_hashes = new Dictionary<string, int>();
		private static uint[] s_crcTable;

		private RuntimeAnimatorController m_controller;
		// Runtime state, built from the controller by Bind (not copied by Instantiate: a clone starts afresh).
		[System.NonSerialized] private RuntimeAnimatorController m_boundController;
		[System.NonSerialized] private LayerRuntime[] m_layers = new LayerRuntime[0];
		[System.NonSerialized] private Dictionary<int, ParameterValue> m_parameters = new Dictionary<int, ParameterValue>();
		[System.NonSerialized] private AnimatorControllerParameter[] m_parameterList = new AnimatorControllerParameter[0];
		[System.NonSerialized] private Dictionary<AnimatorState, StateMachineBehaviour[]> m_behaviours = new Dictionary<AnimatorState, StateMachineBehaviour[]>();
		private float m_speed = 1f;
		/// <summary>
		/// Stored only. Nothing here moves the transform, whereas Unity moves it by the clips' root
		/// motion when this is true.
		/// </summary>
		private bool mb_applyRootMotion;
		/// <summary>
		/// Stored only. The stub advances every layer whatever the culling mode, whereas Unity
		/// stops or reduces updates of a culled Animator under CullUpdateTransforms or
		/// CullCompletely.
		/// </summary>
		private AnimatorCullingMode m_cullingMode = AnimatorCullingMode.AlwaysAnimate;
		private AnimatorUpdateMode m_updateMode = AnimatorUpdateMode.Normal;
		private Vector3 m_lookAtPosition;
		private float m_lookAtWeight;

		public RuntimeAnimatorController runtimeAnimatorController
		{
			get { return m_controller; }
			set
			{
				if (!ReferenceEquals(value, m_controller))
				{
					m_controller = value;
					Bind();
				}
			}
		}

		public float speed { get { return m_speed; } set { m_speed = value; } }
		public bool applyRootMotion { get { return mb_applyRootMotion; } set { mb_applyRootMotion = value; } }
		public AnimatorCullingMode cullingMode { get { return m_cullingMode; } set { m_cullingMode = value; } }
		public AnimatorUpdateMode updateMode { get { return m_updateMode; } set { m_updateMode = value; } }
		public bool isInitialized { get { return m_controller != null && gameObject.activeInHierarchy; } }
		public int layerCount { get { EnsureBound(); return m_layers.Length; } }
		public int parameterCount { get { EnsureBound(); return m_parameterList.Length; } }

		public AnimatorControllerParameter[] parameters
		{
			get
			{
				EnsureBound();
				AnimatorControllerParameter[] copies = new AnimatorControllerParameter[m_parameterList.Length];
				for (int i = 0; i < copies.Length; ++i)
				{
					copies[i] = m_parameterList[i].Copy();
				}
				return copies;
			}
		}

		public static int StringToHash(string _name)
		{
			if (_name == null)
			{
				_name = string.Empty;
			}
			int hash;
			if (s_hashes.TryGetValue(_name, out hash))
			{
				return hash;
			}
			hash = (int)Crc32(System.Text.Encoding.UTF8.GetBytes(_name));
			s_hashes[_name] = hash;
			return hash;
		}

		public AnimatorControllerParameter GetParameter(int _index)
		{
			EnsureBound();
			return m_parameterList[_index].Copy();
		}

		// ---- parameters ----

		public bool GetBool(string _name) { return GetBool(StringToHash(_name)); }
		public void SetBool(string _name, bool _value) { SetBool(StringToHash(_name), _value); }
		public float GetFloat(string _name) { return GetFloat(StringToHash(_name)); }
		public void SetFloat(string _name, float _value) { SetFloat(StringToHash(_name), _value); }
		public void SetFloat(string _name, float _value, float _dampTime, float _deltaTime) { SetFloat(StringToHash(_name), _value, _dampTime, _deltaTime); }
		public int GetInteger(string _name) { return GetInteger(StringToHash(_name)); }
		public void SetInteger(string _name, int _value) { SetInteger(StringToHash(_name), _value); }
		public void SetTrigger(string _name) { SetTrigger(StringToHash(_name)); }
		public void ResetTrigger(string _name) { ResetTrigger(StringToHash(_name)); }

		public bool GetBool(int _id)
		{
			ParameterValue parameter = Parameter(_id, AnimatorControllerParameterType.Bool, AnimatorControllerParameterType.Trigger);
			return parameter != null && parameter.mb_bool;
		}

		public void SetBool(int _id, bool _value)
		{
			ParameterValue parameter = Parameter(_id, AnimatorControllerParameterType.Bool, AnimatorControllerParameterType.Trigger);
			if (parameter != null)
			{
				parameter.mb_bool = _value;
			}
		}

		public float GetFloat(int _id)
		{
			ParameterValue parameter = Parameter(_id, AnimatorControllerParameterType.Float, AnimatorControllerParameterType.Float);
			return parameter != null ? parameter.m_float : 0f;
		}

		public void SetFloat(int _id, float _value)
		{
			ParameterValue parameter = Parameter(_id, AnimatorControllerParameterType.Float, AnimatorControllerParameterType.Float);
			if (parameter != null)
			{
				parameter.m_float = _value;
			}
		}

		/// <summary>Moves the float towards _value, closing the gap exponentially with time constant _dampTime.</summary>
		public void SetFloat(int _id, float _value, float _dampTime, float _deltaTime)
		{
			ParameterValue parameter = Parameter(_id, AnimatorControllerParameterType.Float, AnimatorControllerParameterType.Float);
			if (parameter == null)
			{
				return;
			}
			if (_dampTime <= 0f)
			{
				parameter.m_float = _value;
				return;
			}
			float factor = 1f - Mathf.Exp(-_deltaTime / _dampTime);
			parameter.m_float += (_value - parameter.m_float) * factor;
		}

		public int GetInteger(int _id)
		{
			ParameterValue parameter = Parameter(_id, AnimatorControllerParameterType.Int, AnimatorControllerParameterType.Int);
			return parameter != null ? parameter.m_int : 0;
		}

		public void SetInteger(int _id, int _value)
		{
			ParameterValue parameter = Parameter(_id, AnimatorControllerParameterType.Int, AnimatorControllerParameterType.Int);
			if (parameter != null)
			{
				parameter.m_int = _value;
			}
		}

		public void SetTrigger(int _id)
		{
			ParameterValue parameter = Parameter(_id, AnimatorControllerParameterType.Trigger, AnimatorControllerParameterType.Trigger);
			if (parameter != null)
			{
				parameter.mb_bool = true;
			}
		}

		public void ResetTrigger(int _id)
		{
			ParameterValue parameter = Parameter(_id, AnimatorControllerParameterType.Trigger, AnimatorControllerParameterType.Trigger);
			if (parameter != null)
			{
				parameter.mb_bool = false;
			}
		}

		// ---- states ----

		public void Play(string _stateName, int _layer = -1, float _normalizedTime = float.NegativeInfinity)
		{
			Play(StringToHash(_stateName), _layer, _normalizedTime);
		}

		/// <summary>Asks the layer to go to the state (by full path or short name hash) at its next update. With no
		/// time given, a state already playing goes on; otherwise it starts at _normalizedTime.</summary>
		public void Play(int _stateNameHash, int _layer = -1, float _normalizedTime = float.NegativeInfinity)
		{
			Request(_stateNameHash, _layer, _normalizedTime, false);
		}

		/// <summary>
		/// _transitionDuration is ignored. The state is entered whole at the next update, whereas
		/// Unity blends the two states over that duration and reports IsInTransition meanwhile.
		/// </summary>
		public void CrossFade(string _stateName, float _transitionDuration, int _layer = -1, float _normalizedTime = float.NegativeInfinity)
		{
			Play(StringToHash(_stateName), _layer, _normalizedTime);
		}

		public void CrossFade(int _stateNameHash, float _transitionDuration, int _layer = -1, float _normalizedTime = float.NegativeInfinity)
		{
			Play(_stateNameHash, _layer, _normalizedTime);
		}

		public void CrossFadeInFixedTime(string _stateName, float _transitionDuration, int _layer = -1, float _fixedTime = 0f)
		{
			CrossFadeInFixedTime(StringToHash(_stateName), _transitionDuration, _layer, _fixedTime);
		}

		/// <summary>
		/// The duration is ignored here as well. Only _fixedTime is used, divided by the state's
		/// length (at least 1e-4) into a normalized start, so 0.5 s into a 2 s state starts at
		/// 0.25.
		/// </summary>
		public void CrossFadeInFixedTime(int _stateNameHash, float _transitionDuration, int _layer = -1, float _fixedTime = 0f)
		{
			Request(_stateNameHash, _layer, _fixedTime, true);
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int _layerIndex)
		{
			EnsureBound();
			if (_layerIndex < 0 || _layerIndex >= m_layers.Length)
			{
				return new AnimatorStateInfo();
			}
			return Info(m_layers[_layerIndex]);
		}

		/// <summary>Transitions are instant: there is never a next state.</summary>
		public AnimatorStateInfo GetNextAnimatorStateInfo(int _layerIndex)
		{
			return new AnimatorStateInfo();
		}

		public bool IsInTransition(int _layerIndex)
		{
			return false;
		}

		public string GetLayerName(int _layerIndex)
		{
			EnsureBound();
			return m_layers[_layerIndex].m_layer.name;
		}

		public int GetLayerIndex(string _layerName)
		{
			EnsureBound();
			for (int i = 0; i < m_layers.Length; ++i)
			{
				if (m_layers[i].m_layer.name == _layerName)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>The base layer always weighs 1.</summary>
		public float GetLayerWeight(int _layerIndex)
		{
			EnsureBound();
			if (_layerIndex == 0)
			{
				return 1f;
			}
			return _layerIndex > 0 && _layerIndex < m_layers.Length ? m_layers[_layerIndex].m_weight : 0f;
		}

		public void SetLayerWeight(int _layerIndex, float _weight)
		{
			EnsureBound();
			if (_layerIndex > 0 && _layerIndex < m_layers.Length)
			{
				m_layers[_layerIndex].m_weight = _weight;
			}
		}

		public T GetBehaviour<T>() where T : StateMachineBehaviour
		{
			T[] found = GetBehaviours<T>();
			return found.Length > 0 ? found[0] : null;
		}

		public T[] GetBehaviours<T>() where T : StateMachineBehaviour
		{
			EnsureBound();
			List<T> found = new List<T>();
			for (int i = 0; i < m_layers.Length; ++i)
			{
				List<AnimatorState> states = m_layers[i].m_layer.m_states;
				for (int j = 0; j < states.Count; ++j)
				{
					StateMachineBehaviour[] behaviours;
					if (!m_behaviours.TryGetValue(states[j], out behaviours))
					{
						continue;
					}
					for (int k = 0; k < behaviours.Length; ++k)
					{
						T behaviour = behaviours[k] as T;
						if (behaviour != null)
						{
							found.Add(behaviour);
						}
					}
				}
			}
			return found.ToArray();
		}

		public void SetLookAtPosition(Vector3 _lookAtPosition)
		{
			m_lookAtPosition = _lookAtPosition;
		}

		public void SetLookAtWeight(float _weight, float _bodyWeight = 0f, float _headWeight = 1f, float _eyesWeight = 0f, float _clampWeight = 0.5f)
		{
			// Only the overall weight is kept. The body, head, eyes and clamp weights are dropped,
			// and neither the weight nor the position moves any bone, whereas Unity applies them
			// in the humanoid IK pass.
			m_lookAtWeight = _weight;
		}

		/// <summary>Back to the default states and the parameters' default values.</summary>
		public void Rebind()
		{
			Bind();
		}

		/// <summary>Evaluates the animator now, _deltaTime seconds on (0 applies pending Play requests only).</summary>
		public void Update(float _deltaTime)
		{
			EnsureBound();
			if (m_controller == null)
			{
				return;
			}
			LayerRuntime[] layers = m_layers;
			for (int i = 0; i < layers.Length; ++i)
			{
				if (!ReferenceEquals(layers, m_layers))
				{
					return;
				}
				UpdateLayer(layers[i], i, _deltaTime);
			}
		}

		// ---- messages ----

		private void LateUpdate()
		{
			// Evaluation happens as a LateUpdate message, so other scripts' LateUpdate may run
			// before or after it depending on order. Unity evaluates Animators after every Update
			// and before any LateUpdate.
			if (m_updateMode == AnimatorUpdateMode.Normal)
			{
				Update(Time.deltaTime);
			}
			else if (m_updateMode == AnimatorUpdateMode.UnscaledTime)
			{
				Update(Time.unscaledDeltaTime);
			}
		}

		private void FixedUpdate()
		{
			if (m_updateMode == AnimatorUpdateMode.AnimatePhysics)
			{
				Update(Time.fixedDeltaTime);
			}
		}

		private void OnDisable()
		{
			for (int i = 0; i < m_layers.Length; ++i)
			{
				m_layers[i].m_state = m_layers[i].m_layer.defaultState;
				m_layers[i].m_normalizedTime = 0f;
				m_layers[i].mb_entered = false;
				m_layers[i].mb_hasPending = false;
			}
		}

		// ---- internals ----

		private void Request(int _stateNameHash, int _layer, float _time, bool _fixedTime)
		{
			EnsureBound();
			for (int i = 0; i < m_layers.Length; ++i)
			{
				if (_layer >= 0 && i != _layer)
				{
					continue;
				}
				// A hash found in no layer (or not in the given layer) is dropped without a
				// message. Unity logs a warning that the state could not be found.
				AnimatorState state = m_layers[i].m_layer.FindState(_stateNameHash);
				if (state != null)
				{
					m_layers[i].mb_hasPending = true;
					m_layers[i].m_pendingState = state;
					m_layers[i].m_pendingNormalizedTime = _fixedTime ? _time / Mathf.Max(state.length, 1e-4f) : _time;
					return;
				}
			}
		}

		/// <summary>A clone made by Instantiate has the controller but not its runtime state yet.</summary>
		private void EnsureBound()
		{
			if (!ReferenceEquals(m_boundController, m_controller))
			{
				Bind();
			}
		}

		private void Bind()
		{
			RuntimeAnimatorController controller = m_controller;
			m_boundController = m_controller;
			m_parameters.Clear();
			m_behaviours.Clear();
			if (controller == null)
			{
				m_layers = new LayerRuntime[0];
				m_parameterList = new AnimatorControllerParameter[0];
				return;
			}
			m_parameterList = controller.m_parameters.ToArray();
			for (int i = 0; i < m_parameterList.Length; ++i)
			{
				AnimatorControllerParameter definition = m_parameterList[i];
				ParameterValue value = new ParameterValue();
				value.m_type = definition.type;
				value.m_float = definition.defaultFloat;
				value.m_int = definition.defaultInt;
				value.mb_bool = definition.type != AnimatorControllerParameterType.Trigger && definition.defaultBool;
				m_parameters[definition.nameHash] = value;
			}
			m_layers = new LayerRuntime[controller.m_layers.Count];
			for (int i = 0; i < m_layers.Length; ++i)
			{
				AnimatorControllerLayer layer = controller.m_layers[i];
				LayerRuntime runtime = new LayerRuntime();
				runtime.m_layer = layer;
				runtime.m_state = layer.defaultState;
				runtime.m_weight = i == 0 ? 1f : layer.defaultWeight;
				m_layers[i] = runtime;
				for (int j = 0; j < layer.m_states.Count; ++j)
				{
					AnimatorState state = layer.m_states[j];
					List<StateMachineBehaviour> copies = new List<StateMachineBehaviour>();
					for (int k = 0; k < state.m_behaviours.Count; ++k)
					{
						if (state.m_behaviours[k] != null)
						{
							copies.Add((StateMachineBehaviour)Object.Instantiate(state.m_behaviours[k]));
						}
					}
					m_behaviours[state] = copies.ToArray();
				}
			}
		}

		private void UpdateLayer(LayerRuntime _layer, int _index, float _deltaTime)
		{
			bool entered = false;
			if (!_layer.mb_entered && _layer.m_state != null)
			{
				ChangeState(_layer, _index, _layer.m_state, 0f);
				entered = true;
			}
			if (_layer.mb_hasPending)
			{
				_layer.mb_hasPending = false;
				float time = _layer.m_pendingNormalizedTime;
				if (!ReferenceEquals(_layer.m_pendingState, _layer.m_state) || !float.IsNegativeInfinity(time))
				{
					ChangeState(_layer, _index, _layer.m_pendingState, float.IsNegativeInfinity(time) ? 0f : time);
					entered = true;
				}
			}
			AnimatorState state = _layer.m_state;
			if (state == null)
			{
				return;
			}
			float previous = _layer.m_normalizedTime;
			_layer.m_normalizedTime += _deltaTime * m_speed * state.speed / Mathf.Max(state.length, 1e-4f);
			AnimatorStateTransition transition = FindTransition(_layer, previous);
			if (transition != null)
			{
				ConsumeTriggers(transition);
				ChangeState(_layer, _index, transition.destinationState, transition.offset);
				return;
			}
			if (!entered)
			{
				// Only OnStateEnter, OnStateUpdate and OnStateExit are ever sent. Unity also sends
				// OnStateMove, OnStateIK and the state-machine enter and exit callbacks.
				StateMachineBehaviour[] behaviours = Behaviours(state);
				AnimatorStateInfo info = Info(_layer);
				for (int i = 0; i < behaviours.Length; ++i)
				{
					try
					{
						behaviours[i].OnStateUpdate(this, info, _index);
					}
					catch (System.Exception exception)
					{
						Debug.LogException(exception);
					}
				}
			}
		}

		private void ChangeState(LayerRuntime _layer, int _index, AnimatorState _state, float _normalizedTime)
		{
			if (_layer.mb_entered && _layer.m_state != null)
			{
				StateMachineBehaviour[] leaving = Behaviours(_layer.m_state);
				AnimatorStateInfo before = Info(_layer);
				for (int i = 0; i < leaving.Length; ++i)
				{
					try
					{
						leaving[i].OnStateExit(this, before, _index);
					}
					catch (System.Exception exception)
					{
						Debug.LogException(exception);
					}
				}
			}
			_layer.m_state = _state;
			_layer.m_normalizedTime = _normalizedTime;
			_layer.mb_entered = true;
			StateMachineBehaviour[] entering = Behaviours(_state);
			AnimatorStateInfo after = Info(_layer);
			for (int i = 0; i < entering.Length; ++i)
			{
				try
				{
					entering[i].OnStateEnter(this, after, _index);
				}
				catch (System.Exception exception)
				{
					Debug.LogException(exception);
				}
			}
		}

		private StateMachineBehaviour[] Behaviours(AnimatorState _state)
		{
			StateMachineBehaviour[] behaviours;
			if (_state != null && m_behaviours.TryGetValue(_state, out behaviours))
			{
				return behaviours;
			}
			return new StateMachineBehaviour[0];
		}

		private AnimatorStateInfo Info(LayerRuntime _layer)
		{
			AnimatorStateInfo info = new AnimatorStateInfo();
			AnimatorState state = _layer.m_state;
			if (state == null)
			{
				return info;
			}
			info.m_fullPathHash = state.fullPathHash;
			info.m_shortNameHash = state.nameHash;
			info.m_tagHash = StringToHash(state.tag);
			info.m_length = state.speed != 0f ? state.length / Mathf.Abs(state.speed) : state.length;
			info.mb_loop = state.loop;
			info.m_speed = state.speed;
			// Always 1 here. In Unity, speedMultiplier carries the value of the state's multiplier
			// parameter when one is set. That parameter also plays no part in the time step
			// computed in UpdateLayer.
			info.m_speedMultiplier = 1f;
			info.m_normalizedTime = _layer.m_normalizedTime;
			return info;
		}

		private AnimatorStateTransition FindTransition(LayerRuntime _layer, float _previous)
		{
			List<AnimatorStateTransition> any = _layer.m_layer.m_anyStateTransitions;
			for (int i = 0; i < any.Count; ++i)
			{
				if (!any[i].canTransitionToSelf && ReferenceEquals(any[i].destinationState, _layer.m_state))
				{
					continue;
				}
				if (Holds(any[i], _layer, _previous))
				{
					return any[i];
				}
			}
			List<AnimatorStateTransition> own = _layer.m_state.m_transitions;
			for (int i = 0; i < own.Count; ++i)
			{
				if (Holds(own[i], _layer, _previous))
				{
					return own[i];
				}
			}
			return null;
		}

		private bool Holds(AnimatorStateTransition _transition, LayerRuntime _layer, float _previous)
		{
			if (_transition.destinationState == null || (_transition.m_conditions.Count == 0 && !_transition.hasExitTime))
			{
				return false;
			}
			if (_transition.hasExitTime && !ExitTimeReached(_transition.exitTime, _previous, _layer.m_normalizedTime, _layer.m_state.loop))
			{
				return false;
			}
			for (int i = 0; i < _transition.m_conditions.Count; ++i)
			{
				if (!ConditionHolds(_transition.m_conditions[i]))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>With exitTime below 1 on a looping state, the exit time comes back each loop.</summary>
		private static bool ExitTimeReached(float _exitTime, float _previous, float _current, bool _loop)
		{
			if (_loop && _exitTime < 1f)
			{
				if (_current - Mathf.Floor(_current) >= _exitTime)
				{
					return true;
				}
				return Mathf.Floor(_current - _exitTime) > Mathf.Floor(_previous - _exitTime);
			}
			return _current >= _exitTime;
		}

		private bool ConditionHolds(AnimatorCondition _condition)
		{
			ParameterValue parameter;
			if (!m_parameters.TryGetValue(StringToHash(_condition.parameter), out parameter))
			{
				return false;
			}
			float value = parameter.m_type == AnimatorControllerParameterType.Float ? parameter.m_float : parameter.m_int;
			switch (_condition.mode)
			{
				case AnimatorConditionMode.If:
					return parameter.mb_bool;
				case AnimatorConditionMode.IfNot:
					return !parameter.mb_bool;
				case AnimatorConditionMode.Greater:
					return value > _condition.threshold;
				case AnimatorConditionMode.Less:
					return value < _condition.threshold;
				case AnimatorConditionMode.Equals:
					return value == _condition.threshold;
				case AnimatorConditionMode.NotEqual:
					return value != _condition.threshold;
			}
			return false;
		}

		private void ConsumeTriggers(AnimatorStateTransition _transition)
		{
			for (int i = 0; i < _transition.m_conditions.Count; ++i)
			{
				ParameterValue parameter;
				if (m_parameters.TryGetValue(StringToHash(_transition.m_conditions[i].parameter), out parameter)
					&& parameter.m_type == AnimatorControllerParameterType.Trigger)
				{
					parameter.mb_bool = false;
				}
			}
		}

		/// <summary>
		/// An unknown id, or a parameter of another type, gives null. Setters then do nothing, and
		/// getters answer 0 or false without a message. Unity logs a warning when the named
		/// parameter does not exist.
		/// </summary>
		private ParameterValue Parameter(int _id, AnimatorControllerParameterType _type, AnimatorControllerParameterType _otherType)
		{
			EnsureBound();
			ParameterValue parameter;
			if (m_parameters.TryGetValue(_id, out parameter) && (parameter.m_type == _type || parameter.m_type == _otherType))
			{
				return parameter;
			}
			return null;
		}

		/// <summary>CRC-32 (IEEE), the hash Unity's StringToHash uses.</summary>
		private static uint Crc32(byte[] _bytes)
		{
			if (s_crcTable == null)
			{
				uint[] table = new uint[256];
				for (uint n = 0; n < 256; ++n)
				{
					uint c = n;
					for (int k = 0; k < 8; ++k)
					{
						c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					}
					table[n] = c;
				}
				s_crcTable = table;
			}
			uint crc = 0xFFFFFFFFu;
			for (int i = 0; i < _bytes.Length; ++i)
			{
				crc = s_crcTable[(crc ^ _bytes[i]) & 0xFF] ^ (crc >> 8);
			}
			return crc ^ 0xFFFFFFFFu;
		}
	}
}
