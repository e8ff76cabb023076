// Stand-in for UnityEngine.Animation (legacy): a list of AnimationStates, one per clip; Play/CrossFade/PlayQueued/
// CrossFadeQueued/Stop change which play, and its own LateUpdate message advances their time (clip events sent to
// the object as the time passes them; a clip that plays once stops at its end). Crossfades are instant.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Crossfades here are instant. Unity's CrossFade raises the new state's weight over the fade
	/// length, and this stub does not.
	/// </summary>
	public sealed class Animation : Behaviour, IEnumerable
	{
		// The clips and their state names are what Unity serializes; the states are built from them (so a clone made
		// by Instantiate gets states of its own).
		private List<AnimationClip> m_clips = new List<AnimationClip>();
		private List<string> m_clipNames = new List<string>();
		[System.NonSerialized] private List<AnimationState> m_stateList;
		private AnimationClip m_clip;
		private bool mb_playAutomatically = true;
		private WrapMode m_wrapMode = WrapMode.Default;

		private List<AnimationState> States
		{
			get
			{
				if (m_stateList == null)
				{
					m_stateList = new List<AnimationState>();
					for (int i = 0; i < m_clips.Count; ++i)
					{
						m_stateList.Add(NewState(m_clips[i], m_clipNames[i]));
					}
				}
				return m_stateList;
			}
		}

		public AnimationClip clip
		{
			get { return m_clip; }
			set
			{
				m_clip = value;
				if (value != null && this[value.name] == null)
				{
					AddClip(value, value.name);
				}
			}
		}

		public bool playAutomatically { get { return mb_playAutomatically; } set { mb_playAutomatically = value; } }
		public WrapMode wrapMode { get { return m_wrapMode; } set { m_wrapMode = value; } }

		public bool isPlaying
		{
			get
			{
				for (int i = 0; i < States.Count; ++i)
				{
					if (States[i].enabled)
					{
						return true;
					}
				}
				return false;
			}
		}

		public AnimationState this[string _name]
		{
			get
			{
				for (int i = 0; i < States.Count; ++i)
				{
					if (States[i].m_name == _name)
					{
						return States[i];
					}
				}
				return null;
			}
		}

		public void AddClip(AnimationClip _clip, string _newName)
		{
			AnimationState existing = this[_newName];
			if (existing != null)
			{
				Release(existing);
			}
			int index = m_clipNames.IndexOf(_newName);
			if (index >= 0)
			{
				m_clips.RemoveAt(index);
				m_clipNames.RemoveAt(index);
			}
			m_clips.Add(_clip);
			m_clipNames.Add(_newName);
			States.Add(NewState(_clip, _newName));
		}

		public AnimationClip GetClip(string _name)
		{
			AnimationState state = this[_name];
			return state != null ? state.m_clip : null;
		}

		public int GetClipCount()
		{
			int count = 0;
			for (int i = 0; i < States.Count; ++i)
			{
				if (States[i].m_sourceName == null)
				{
					++count;
				}
			}
			return count;
		}

		public bool Play()
		{
			return Play(PlayMode.StopSameLayer);
		}

		public bool Play(PlayMode _mode)
		{
			if (m_clip == null)
			{
				return false;
			}
			return Play(m_clip.name, _mode);
		}

		/// <summary>Plays the state; one already playing goes on without rewinding, as in Unity.</summary>
		public bool Play(string _animation, PlayMode _mode = PlayMode.StopSameLayer)
		{
			AnimationState state = this[_animation];
			if (state == null)
			{
				return false;
			}
			StopOthers(state, _mode);
			state.weight = 1f;
			state.enabled = true;
			return true;
		}

		/// <summary>
		/// _fadeLength is ignored. The state plays at weight 1 at once. In Unity the state fades in
		/// over that many seconds while the others fade out.
		/// </summary>
		public void CrossFade(string _animation, float _fadeLength = 0.3f, PlayMode _mode = PlayMode.StopSameLayer)
		{
			Play(_animation, _mode);
		}

		public AnimationState PlayQueued(string _animation, QueueMode _queue = QueueMode.CompleteOthers, PlayMode _mode = PlayMode.StopSameLayer)
		{
			AnimationState source = this[_animation];
			if (source == null)
			{
				return null;
			}
			AnimationState clone = new AnimationState();
			clone.m_clip = source.m_clip;
			clone.m_name = _animation + " - Queued Clone";
			clone.m_sourceName = _animation;
			clone.wrapMode = source.wrapMode;
			clone.speed = source.speed;
			clone.layer = source.layer;
			clone.blendMode = source.blendMode;
			clone.mb_waiting = true;
			clone.m_queueMode = _queue;
			clone.m_queuePlayMode = _mode;
			States.Add(clone);
			StartQueued();
			return clone;
		}

		/// <summary>
		/// _fadeLength is ignored here too. The queued clone starts at full weight when its turn
		/// comes, rather than fading in over that time as in Unity.
		/// </summary>
		public AnimationState CrossFadeQueued(string _animation, float _fadeLength = 0.3f, QueueMode _queue = QueueMode.CompleteOthers, PlayMode _mode = PlayMode.StopSameLayer)
		{
			return PlayQueued(_animation, _queue, _mode);
		}

		public void Stop()
		{
			for (int i = States.Count - 1; i >= 0; --i)
			{
				StopState(States[i]);
			}
		}

		public void Stop(string _name)
		{
			for (int i = States.Count - 1; i >= 0; --i)
			{
				AnimationState state = States[i];
				if (state.m_name == _name || state.m_sourceName == _name)
				{
					StopState(state);
				}
			}
		}

		public bool IsPlaying(string _name)
		{
			for (int i = 0; i < States.Count; ++i)
			{
				AnimationState state = States[i];
				if (state.enabled && (state.m_name == _name || state.m_sourceName == _name))
				{
					return true;
				}
			}
			return false;
		}

		public IEnumerator GetEnumerator()
		{
			return new List<AnimationState>(States).GetEnumerator();
		}

		private AnimationState NewState(AnimationClip _clip, string _name)
		{
			AnimationState state = new AnimationState();
			state.m_clip = _clip;
			state.m_name = _name;
			state.wrapMode = _clip != null && _clip.wrapMode != WrapMode.Default ? _clip.wrapMode : m_wrapMode;
			return state;
		}

		private void Start()
		{
			// A script may have started something already: leave it be.
			if (mb_playAutomatically && m_clip != null && !isPlaying && !HasQueued())
			{
				Play();
			}
		}

		private void LateUpdate()
		{
			// States advance from a LateUpdate message, so whether another script's LateUpdate
			// sees the time before or after this step depends on script order. Unity advances
			// animations after every Update and before any LateUpdate.
			float deltaTime = Time.deltaTime;
			AnimationState[] states = States.ToArray();
			for (int i = 0; i < states.Length; ++i)
			{
				AnimationState state = states[i];
				if (!state.enabled || state.mb_released)
				{
					continue;
				}
				bool playing = state.Advance(deltaTime, gameObject);
				if (!playing && state.m_sourceName != null)
				{
					Release(state);
				}
			}
			StartQueued();
		}

		/// <summary>Starts the queued clones whose turn has come: at once for PlayNow, when nothing else of their
		/// layer plays for CompleteOthers.</summary>
		private void StartQueued()
		{
			AnimationState[] states = States.ToArray();
			for (int i = 0; i < states.Length; ++i)
			{
				AnimationState clone = states[i];
				if (!clone.mb_waiting || clone.mb_released)
				{
					continue;
				}
				if (clone.m_queueMode == QueueMode.CompleteOthers && LayerBusy(clone.layer))
				{
					continue;
				}
				clone.mb_waiting = false;
				StopOthers(clone, clone.m_queuePlayMode);
				clone.weight = 1f;
				clone.time = 0f;
				clone.enabled = true;
			}
		}

		private bool HasQueued()
		{
			for (int i = 0; i < States.Count; ++i)
			{
				if (States[i].mb_waiting)
				{
					return true;
				}
			}
			return false;
		}

		private bool LayerBusy(int _layer)
		{
			for (int i = 0; i < States.Count; ++i)
			{
				if (States[i].enabled && States[i].layer == _layer)
				{
					return true;
				}
			}
			return false;
		}

		private void StopOthers(AnimationState _keep, PlayMode _mode)
		{
			for (int i = States.Count - 1; i >= 0; --i)
			{
				AnimationState state = States[i];
				if (ReferenceEquals(state, _keep))
				{
					continue;
				}
				// A queued clone that starts leaves the rest of the queue waiting.
				if (state.mb_waiting && _keep.m_sourceName != null)
				{
					continue;
				}
				if (_mode == PlayMode.StopAll || state.layer == _keep.layer)
				{
					StopState(state);
				}
			}
		}

		private void StopState(AnimationState _state)
		{
			if (_state.m_sourceName != null)
			{
				Release(_state);
				return;
			}
			_state.enabled = false;
			_state.time = 0f;
		}

		private void Release(AnimationState _state)
		{
			_state.enabled = false;
			_state.mb_released = true;
			States.Remove(_state);
		}
	}
}
