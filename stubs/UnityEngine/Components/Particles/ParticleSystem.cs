// Stand-in for UnityEngine.ParticleSystem (Unity 5.4 API): keeps its settings and play state by the game's clock; simulates no particles.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		// Unity's defaults for a new system.
		private float m_duration = 5f;
		private bool mb_loop = true;
		private bool mb_playOnAwake = true;
		private float m_startLifetime = 5f;
		private float m_startSpeed = 5f;
		private float m_startSize = 1f;
		private Color m_startColor = new Color(1f, 1f, 1f, 1f);
		internal bool mb_collisionEnabled;
		internal ParticleSystemCollisionType m_collisionType = ParticleSystemCollisionType.Planes;
		internal ParticleSystemCollisionMode m_collisionMode = ParticleSystemCollisionMode.Collision3D;
		internal bool mb_sendCollisionMessages;
		internal LayerMask m_collidesWith = -1;

		// Play state, in playback time (seconds since Play, not counting pauses); not copied by Instantiate.
		[System.NonSerialized] private bool mb_played;
		[System.NonSerialized] private bool mb_paused;
		[System.NonSerialized] private float m_startTime;
		[System.NonSerialized] private float m_pausedAt;
		[System.NonSerialized] private float m_stoppedAt = float.PositiveInfinity;
		[System.NonSerialized] private float m_clearedAt = float.NegativeInfinity;

		private ParticleSystem()
		{
		}

		public float duration
		{
			get { return m_duration; }
		}

		public bool loop
		{
			get { return mb_loop; }
			set { mb_loop = value; }
		}

		public bool playOnAwake
		{
			get { return mb_playOnAwake; }
			set { mb_playOnAwake = value; }
		}

		public float startLifetime
		{
			get { return m_startLifetime; }
			set { m_startLifetime = value; }
		}

		public float startSpeed
		{
			get { return m_startSpeed; }
			set { m_startSpeed = value; }
		}

		public float startSize
		{
			get { return m_startSize; }
			set { m_startSize = value; }
		}

		public Color startColor
		{
			get { return m_startColor; }
			set { m_startColor = value; }
		}

		public CollisionModule collision
		{
			get { return new CollisionModule(this); }
		}

		// Playback position in seconds.
		public float time
		{
			// Read-only here. Unity's time can also be set to seek the playback.
			get { return mb_played ? PlaybackTime() : 0f; }
		}

		// Emitting: from Play for the duration (until Stop when looping), and not paused.
		public bool isPlaying
		{
			get { return mb_played && !mb_paused && PlaybackTime() < EmissionEnd(); }
		}

		public bool isPaused
		{
			get { return mb_played && mb_paused; }
		}

		// Stopped once it emits no more and its last particles have died (their start lifetime).
		public bool isStopped
		{
			get { return !mb_paused && !IsAliveSelf(); }
		}

		public void Play()
		{
			Play(true);
		}

		public void Play(bool _withChildren)
		{
			foreach (ParticleSystem system in Systems(_withChildren))
			{
				system.PlaySelf();
			}
		}

		public void Stop()
		{
			Stop(true);
		}

		public void Stop(bool _withChildren)
		{
			foreach (ParticleSystem system in Systems(_withChildren))
			{
				system.StopSelf();
			}
		}

		public void Pause()
		{
			Pause(true);
		}

		public void Pause(bool _withChildren)
		{
			foreach (ParticleSystem system in Systems(_withChildren))
			{
				system.PauseSelf();
			}
		}

		public void Clear()
		{
			Clear(true);
		}

		public void Clear(bool _withChildren)
		{
			foreach (ParticleSystem system in Systems(_withChildren))
			{
				system.m_clearedAt = system.mb_played ? system.PlaybackTime() : float.PositiveInfinity;
			}
		}

		public new bool IsAlive()
		{
			return IsAlive(true);
		}

		// Alive while it emits or has particles left (their start lifetime after emission ends).
		public bool IsAlive(bool _withChildren)
		{
			foreach (ParticleSystem system in Systems(_withChildren))
			{
				if (system.IsAliveSelf())
				{
					return true;
				}
			}
			return false;
		}

		private void PlaySelf()
		{
			if (mb_played && mb_paused)
			{
				m_startTime = Time.time - m_pausedAt;
				mb_paused = false;
				return;
			}
			if (isPlaying)
			{
				return;
			}
			mb_played = true;
			mb_paused = false;
			m_startTime = Time.time;
			m_stoppedAt = float.PositiveInfinity;
			m_clearedAt = float.NegativeInfinity;
		}

		private void StopSelf()
		{
			if (!mb_played)
			{
				return;
			}
			float now = PlaybackTime();
			if (mb_paused)
			{
				m_startTime = Time.time - m_pausedAt;
				mb_paused = false;
			}
			if (now < m_stoppedAt)
			{
				m_stoppedAt = now;
			}
		}

		private void PauseSelf()
		{
			if (mb_played && !mb_paused)
			{
				m_pausedAt = PlaybackTime();
				mb_paused = true;
			}
		}

		/// <summary>
		/// This assumes particles live for startLifetime after emission ends, even when none were
		/// emitted. Unity checks its live particles, so a system that emitted nothing stops being
		/// alive at once.
		/// </summary>
		private bool IsAliveSelf()
		{
			if (!mb_played)
			{
				return false;
			}
			float now = PlaybackTime();
			float emissionEnd = EmissionEnd();
			if (now < emissionEnd)
			{
				return true;
			}
			// Particles emitted before a Clear are gone.
			return emissionEnd > m_clearedAt && now < emissionEnd + Mathf.Max(m_startLifetime, 0f);
		}

		private float PlaybackTime()
		{
			return mb_paused ? m_pausedAt : Time.time - m_startTime;
		}

		private float EmissionEnd()
		{
			return mb_loop ? m_stoppedAt : Mathf.Min(m_duration, m_stoppedAt);
		}

		// This system and, as Unity, the systems on its children, recursively through children that hold one.
		private List<ParticleSystem> Systems(bool _withChildren)
		{
			List<ParticleSystem> systems = new List<ParticleSystem>();
			systems.Add(this);
			if (_withChildren)
			{
				AddChildSystems(transform, systems);
			}
			return systems;
		}

		private static void AddChildSystems(Transform _parent, List<ParticleSystem> _systems)
		{
			for (int i = 0; i < _parent.childCount; i++)
			{
				Transform child = _parent.GetChild(i);
				ParticleSystem system = child.GetComponent<ParticleSystem>();
				if (system != null)
				{
					_systems.Add(system);
					AddChildSystems(child, _systems);
				}
			}
		}

		// playOnAwake: the system starts each time its object becomes active; it stops and clears when the object goes inactive.
		private void OnEnable()
		{
			if (mb_playOnAwake)
			{
				PlaySelf();
			}
		}

		private void OnDisable()
		{
			mb_played = false;
			mb_paused = false;
		}

		public struct CollisionModule
		{
			private readonly ParticleSystem m_system;

			internal CollisionModule(ParticleSystem _system)
			{
				m_system = _system;
			}

			public bool enabled
			{
				get { return m_system.mb_collisionEnabled; }
				set { m_system.mb_collisionEnabled = value; }
			}

			public ParticleSystemCollisionType type
			{
				get { return m_system.m_collisionType; }
				set { m_system.m_collisionType = value; }
			}

			public ParticleSystemCollisionMode mode
			{
				get { return m_system.m_collisionMode; }
				set { m_system.m_collisionMode = value; }
			}

			public bool sendCollisionMessages
			{
				get { return m_system.mb_sendCollisionMessages; }
				set { m_system.mb_sendCollisionMessages = value; }
			}

			public LayerMask collidesWith
			{
				get { return m_system.m_collidesWith; }
				set { m_system.m_collidesWith = value; }
			}
		}
	}

	public enum ParticleSystemCollisionType
	{
		Planes = 0,
		World = 1
	}

	public enum ParticleSystemCollisionMode
	{
		Collision3D = 0,
		Collision2D = 1
	}

	// A particle's collision; none are ever reported, as no particle is simulated.
	public struct ParticleCollisionEvent
	{
		public Vector3 intersection { get; }
		public Vector3 normal { get; }
		public Vector3 velocity { get; }
		public Component colliderComponent { get; }
	}

	public static class ParticlePhysicsExtensions
	{
		// No particle is simulated, so there is never an event: the list is emptied and 0 returned.
		public static int GetCollisionEvents(this ParticleSystem _ps, GameObject _go, List<ParticleCollisionEvent> _collisionEvents)
		{
			_collisionEvents.Clear();
			return 0;
		}
	}
}
