// Stand-in for UnityEngine.NavMeshAgent (Unity 5.4): SetDestination walks straight to the target at `speed`, turning at
// `angularSpeed` when updateRotation is set; when updatePosition is false only nextPosition moves. An enabled
// OffMeshLink whose start lies on the way puts the agent on the link (isOnOffMeshLink) until CompleteOffMeshLink, or
// until it has walked it when autoTraverseOffMeshLink is set. The movement runs in the agent's own Update message.
namespace UnityEngine
{
	public sealed class NavMeshAgent : Behaviour
	{
		private float m_speed = 3.5f;
		private float m_angularSpeed = 120f;
		/// <summary>
		/// Stored only: Update moves the agent at full speed from its first frame and stops it dead
		/// at the target, while Unity's agent speeds up by acceleration and, with autoBraking,
		/// slows as it nears the destination. Radius serves only link finding here, and height,
		/// obstacle avoidance type and priority are only stored and read back, where Unity uses
		/// them for local avoidance.
		/// </summary>
		private float m_acceleration = 8f;
		private float m_stoppingDistance;
		private bool mb_autoBraking = true;
		private bool mb_autoTraverseOffMeshLink = true;
		private float m_radius = 0.5f;
		private float m_height = 2f;
		private float m_baseOffset;
		private ObstacleAvoidanceType m_obstacleAvoidanceType = ObstacleAvoidanceType.HighQualityObstacleAvoidance;
		private int m_avoidancePriority = 50;
		private int m_areaMask = NavMesh.AllAreas;
		private bool mb_updatePosition = true;
		private bool mb_updateRotation = true;

		// Runtime state (not copied by Instantiate). The simulated position is in the transform's space (base offset included).
		[System.NonSerialized] private Vector3 m_simulatedPosition;
		[System.NonSerialized] private bool mb_placed;
		[System.NonSerialized] private Vector3 m_destination;
		[System.NonSerialized] private bool mb_hasPath;
		[System.NonSerialized] private bool mb_stopped;
		[System.NonSerialized] private Vector3 m_velocity;
		[System.NonSerialized] private OffMeshLinkData m_currentLink;

		public float speed { get { return m_speed; } set { m_speed = value; } }
		public float angularSpeed { get { return m_angularSpeed; } set { m_angularSpeed = value; } }
		public float acceleration { get { return m_acceleration; } set { m_acceleration = value; } }
		public float stoppingDistance { get { return m_stoppingDistance; } set { m_stoppingDistance = value; } }
		public bool autoBraking { get { return mb_autoBraking; } set { mb_autoBraking = value; } }
		public bool autoTraverseOffMeshLink { get { return mb_autoTraverseOffMeshLink; } set { mb_autoTraverseOffMeshLink = value; } }
		public float radius { get { return m_radius; } set { m_radius = value; } }
		public float height { get { return m_height; } set { m_height = value; } }
		public float baseOffset { get { return m_baseOffset; } set { m_baseOffset = value; } }
		public ObstacleAvoidanceType obstacleAvoidanceType { get { return m_obstacleAvoidanceType; } set { m_obstacleAvoidanceType = value; } }
		public int avoidancePriority { get { return m_avoidancePriority; } set { m_avoidancePriority = value; } }
		public int areaMask { get { return m_areaMask; } set { m_areaMask = value; } }

		public bool updatePosition
		{
			get { return mb_updatePosition; }
			set
			{
				if (value && !mb_updatePosition)
				{
					transform.position = nextPosition;
				}
				mb_updatePosition = value;
			}
		}

		public bool updateRotation { get { return mb_updateRotation; } set { mb_updateRotation = value; } }

		public Vector3 nextPosition
		{
			get
			{
				Place();
				return m_simulatedPosition;
			}
			set
			{
				mb_placed = true;
				m_simulatedPosition = value;
			}
		}

		// As Unity: the agent's own position when it has no path, a point at infinity when it is not on the navmesh.
		public Vector3 destination
		{
			get
			{
				if (!isOnNavMesh)
				{
					return new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
				}
				return mb_hasPath ? m_destination : GroundPosition();
			}
			set { SetDestination(value); }
		}

		public bool hasPath { get { return mb_hasPath; } }
		/// <summary>
		/// Always false: the path is ready the moment SetDestination returns, while Unity may
		/// compute it over later frames and report true meanwhile.
		/// </summary>
		public bool pathPending { get { return false; } }
		/// <summary>
		/// Always PathComplete, even with no path; Unity reports PathPartial or PathInvalid when
		/// the target cannot be fully reached.
		/// </summary>
		public NavMeshPathStatus pathStatus { get { return NavMeshPathStatus.PathComplete; } }
		/// <summary>
		/// Checks only that the agent is enabled and active; Unity's isOnNavMesh is also false when
		/// the agent stands off the navmesh.
		/// </summary>
		public bool isOnNavMesh { get { return enabled && gameObject.activeInHierarchy; } }
		public bool isOnOffMeshLink { get { return m_currentLink.mb_valid; } }
		public OffMeshLinkData currentOffMeshLinkData { get { return m_currentLink; } }

		public OffMeshLinkData nextOffMeshLinkData
		{
			get
			{
				if (!mb_hasPath || m_currentLink.mb_valid)
				{
					return new OffMeshLinkData();
				}
				return FindLink(GroundPosition(), m_destination);
			}
		}

		public bool isStopped
		{
			get { return mb_stopped; }
			set { mb_stopped = value; }
		}

		public Vector3 velocity { get { return m_velocity; } set { m_velocity = value; } }

		public Vector3 desiredVelocity
		{
			get
			{
				if (!mb_hasPath || m_currentLink.mb_valid)
				{
					return Vector3.zero;
				}
				Vector3 toTarget = m_destination - GroundPosition();
				if (toTarget.magnitude <= m_stoppingDistance || toTarget.sqrMagnitude < 1e-10f)
				{
					return Vector3.zero;
				}
				return toTarget.normalized * m_speed;
			}
		}

		public float remainingDistance
		{
			get { return mb_hasPath ? Vector3.Distance(GroundPosition(), m_destination) : 0f; }
		}

		public Vector3 steeringTarget
		{
			get
			{
				if (m_currentLink.mb_valid)
				{
					return m_currentLink.m_endPos;
				}
				return mb_hasPath ? m_destination : GroundPosition();
			}
		}

		public NavMeshPath path
		{
			get
			{
				NavMeshPath result = new NavMeshPath();
				if (mb_hasPath)
				{
					NavMesh.CalculatePath(GroundPosition(), m_destination, m_areaMask, result);
				}
				return result;
			}
			set
			{
				Vector3[] corners = value != null ? value.m_corners : null;
				if (corners != null && corners.Length > 0)
				{
					SetDestination(corners[corners.Length - 1]);
				}
				else
				{
					ResetPath();
				}
			}
		}

		public bool SetDestination(Vector3 _target)
		{
			if (!isOnNavMesh)
			{
				return false;
			}
			Place();
			m_destination = _target;
			mb_hasPath = true;
			return true;
		}

		public bool CalculatePath(Vector3 _targetPosition, NavMeshPath _path)
		{
			return NavMesh.CalculatePath(GroundPosition(), _targetPosition, m_areaMask, _path);
		}

		public void Stop()
		{
			mb_stopped = true;
			m_velocity = Vector3.zero;
		}

		public void Resume()
		{
			mb_stopped = false;
		}

		public void ResetPath()
		{
			mb_hasPath = false;
			LeaveLink();
			m_velocity = Vector3.zero;
		}

		public bool Warp(Vector3 _newPosition)
		{
			ResetPath();
			mb_placed = true;
			m_simulatedPosition = _newPosition;
			transform.position = _newPosition;
			// Always true here; Unity's Warp gives false when it cannot place the agent at the new
			// position on the navmesh.
			return true;
		}

		public void Move(Vector3 _offset)
		{
			Place();
			m_simulatedPosition += _offset;
			if (mb_updatePosition)
			{
				transform.position = m_simulatedPosition;
			}
		}

		public void CompleteOffMeshLink()
		{
			if (!m_currentLink.mb_valid)
			{
				return;
			}
			m_simulatedPosition = m_currentLink.m_endPos + Vector3.up * m_baseOffset;
			LeaveLink();
			if (mb_updatePosition)
			{
				transform.position = m_simulatedPosition;
			}
		}

		private void OnEnable()
		{
			mb_placed = false;
			Place();
			m_destination = GroundPosition();
		}

		private void OnDisable()
		{
			mb_hasPath = false;
			LeaveLink();
			m_velocity = Vector3.zero;
		}

		private void Update()
		{
			Place();
			if (mb_updatePosition)
			{
				m_simulatedPosition = transform.position;
			}
			float deltaTime = Time.deltaTime;
			Vector3 before = m_simulatedPosition;
			if (m_currentLink.mb_valid)
			{
				if (mb_autoTraverseOffMeshLink && !mb_stopped)
				{
					Vector3 end = m_currentLink.m_endPos + Vector3.up * m_baseOffset;
					m_simulatedPosition = Vector3.MoveTowards(m_simulatedPosition, end, m_speed * deltaTime);
					if ((m_simulatedPosition - end).sqrMagnitude < 1e-8f)
					{
						CompleteOffMeshLink();
					}
				}
			}
			else if (mb_hasPath && !mb_stopped)
			{
				Vector3 ground = GroundPosition();
				Vector3 toTarget = m_destination - ground;
				float remaining = toTarget.magnitude;
				if (remaining > m_stoppingDistance && remaining > 1e-5f)
				{
					Vector3 next = ground + toTarget * (Mathf.Min(m_speed * deltaTime, remaining) / remaining);
					OffMeshLinkData link = FindLink(ground, next);
					if (link.mb_valid)
					{
						next = link.m_startPos;
						m_currentLink = link;
						link.m_offMeshLink.m_occupant = this;
					}
					m_simulatedPosition = next + Vector3.up * m_baseOffset;
				}
			}
			m_velocity = deltaTime > 0f ? (m_simulatedPosition - before) / deltaTime : Vector3.zero;
			if (mb_updatePosition)
			{
				transform.position = m_simulatedPosition;
			}
			if (mb_updateRotation)
			{
				Vector3 flat = new Vector3(m_velocity.x, 0f, m_velocity.z);
				if (flat.sqrMagnitude > 1e-8f)
				{
					Transform t = transform;
					t.rotation = Quaternion.RotateTowards(t.rotation, Quaternion.LookRotation(flat), m_angularSpeed * deltaTime);
				}
			}
		}

		/// <summary>Takes the transform's position as the simulated one the first time it is needed.</summary>
		private void Place()
		{
			if (!mb_placed)
			{
				mb_placed = true;
				m_simulatedPosition = transform.position;
			}
		}

		private Vector3 GroundPosition()
		{
			Place();
			return m_simulatedPosition - Vector3.up * m_baseOffset;
		}

		private void LeaveLink()
		{
			if (m_currentLink.m_offMeshLink != null && m_currentLink.m_offMeshLink.m_occupant == this)
			{
				m_currentLink.m_offMeshLink.m_occupant = null;
			}
			m_currentLink = new OffMeshLinkData();
		}

		/// <summary>The first link whose entry lies within the agent's radius of the way _from.._to and whose other end
		/// is nearer the destination than its entry.</summary>
		private OffMeshLinkData FindLink(Vector3 _from, Vector3 _to)
		{
			OffMeshLinkData best = new OffMeshLinkData();
			float bestDistance = float.PositiveInfinity;
			OffMeshLink[] links = Object.FindObjectsOfType<OffMeshLink>();
			for (int i = 0; i < links.Length; ++i)
			{
				OffMeshLink link = links[i];
				if (link == null || !link.enabled || !link.activated || link.startTransform == null || link.endTransform == null)
				{
					continue;
				}
				Vector3 start = link.startTransform.position;
				Vector3 end = link.endTransform.position;
				ConsiderLink(link, start, end, _from, _to, ref best, ref bestDistance);
				if (link.biDirectional)
				{
					ConsiderLink(link, end, start, _from, _to, ref best, ref bestDistance);
				}
			}
			return best;
		}

		private void ConsiderLink(OffMeshLink _link, Vector3 _entry, Vector3 _exit, Vector3 _from, Vector3 _to, ref OffMeshLinkData _best, ref float _bestDistance)
		{
			Vector3 onWay = PhysicsShape.ClosestPointOnSegment(_from, _to, _entry);
			if ((onWay - _entry).magnitude > m_radius)
			{
				return;
			}
			if (Vector3.Distance(_exit, m_destination) >= Vector3.Distance(_entry, m_destination))
			{
				return;
			}
			float along = Vector3.Distance(_from, onWay);
			if (along >= _bestDistance)
			{
				return;
			}
			_bestDistance = along;
			_best = new OffMeshLinkData();
			_best.mb_valid = true;
			_best.mb_activated = _link.activated;
			_best.m_startPos = _entry;
			_best.m_endPos = _exit;
			_best.m_offMeshLink = _link;
			_best.m_linkType = OffMeshLinkType.LinkTypeManual;
		}
	}
}
