// Stand-in for UnityEngine.Rigidbody: a body that Physics.Simulate moves by its velocity, gravity and the forces added
// to it (drag applied simply, no solver); kinematic bodies move only through the transform or MovePosition/MoveRotation.
namespace UnityEngine
{
	public class Rigidbody : Component
	{
		// PhysX's default sleep threshold (mass-normalized kinetic energy) and the time a body must stay below it.
		private const float c_sleepThreshold = 0.005f;
		private const float c_timeToSleep = 0.4f;
		// Unity's default Rigidbody.maxAngularVelocity.
		private const float c_maxAngularVelocity = 7f;

		// [NonSerialized]: runtime state, which Instantiate does not copy (Unity does not serialize it).
		[System.NonSerialized] private Vector3 m_velocity;
		[System.NonSerialized] private Vector3 m_angularVelocity;
		private bool mb_isKinematic;
		private bool mb_useGravity = true;
		[System.NonSerialized] private bool mb_detectCollisions = true;
		private float m_mass = 1f;
		private float m_drag;
		private float m_angularDrag = 0.05f;
		private RigidbodyConstraints m_constraints;
		private CollisionDetectionMode m_collisionDetectionMode;
		[System.NonSerialized] private Vector3 m_centerOfMass;
		[System.NonSerialized] private bool mb_centerOfMassSet;
		[System.NonSerialized] private bool mb_sleeping;
		[System.NonSerialized] private float m_slowTime;

		// What the next step applies (forces and impulses are divided by the mass then, as in Unity).
		[System.NonSerialized] private Vector3 m_pendingForce;
		[System.NonSerialized] private Vector3 m_pendingAcceleration;
		[System.NonSerialized] private Vector3 m_pendingImpulse;
		[System.NonSerialized] private Vector3 m_pendingVelocityChange;
		[System.NonSerialized] private Vector3 m_pendingTorque;
		[System.NonSerialized] private Vector3 m_pendingAngularAcceleration;
		[System.NonSerialized] private Vector3 m_pendingAngularImpulse;
		[System.NonSerialized] private Vector3 m_pendingAngularVelocityChange;
		[System.NonSerialized] private bool mb_hasMovePosition;
		[System.NonSerialized] private Vector3 m_movePosition;
		[System.NonSerialized] private bool mb_hasMoveRotation;
		[System.NonSerialized] private Quaternion m_moveRotation;
		// How far the last step moved the body by its velocity (the contact pass sweeps its colliders along it).
		[System.NonSerialized] internal Vector3 m_lastDisplacement;

		public Vector3 velocity { get { return m_velocity; } set { m_velocity = value; WakeUp(); } }
		public Vector3 angularVelocity { get { return m_angularVelocity; } set { m_angularVelocity = value; WakeUp(); } }
		public bool isKinematic { get { return mb_isKinematic; } set { mb_isKinematic = value; WakeUp(); } }
		public bool useGravity { get { return mb_useGravity; } set { mb_useGravity = value; WakeUp(); } }
		public bool detectCollisions { get { return mb_detectCollisions; } set { mb_detectCollisions = value; } }
		public float mass { get { return m_mass; } set { m_mass = Mathf.Max(value, 1e-7f); } }
		public float drag { get { return m_drag; } set { m_drag = Mathf.Max(value, 0f); } }
		public float angularDrag { get { return m_angularDrag; } set { m_angularDrag = Mathf.Max(value, 0f); } }
		public RigidbodyConstraints constraints { get { return m_constraints; } set { m_constraints = value; } }
		public CollisionDetectionMode collisionDetectionMode { get { return m_collisionDetectionMode; } set { m_collisionDetectionMode = value; } }

		public bool freezeRotation
		{
			get { return (m_constraints & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation; }
			set
			{
				if (value)
				{
					m_constraints |= RigidbodyConstraints.FreezeRotation;
				}
				else
				{
					m_constraints &= ~RigidbodyConstraints.FreezeRotation;
				}
			}
		}

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

		/// <summary>Local centre of mass: the centre of the body's colliders unless set.</summary>
		public Vector3 centerOfMass
		{
			get { return mb_centerOfMassSet ? m_centerOfMass : transform.InverseTransformPoint(ColliderCentre()); }
			set
			{
				m_centerOfMass = value;
				mb_centerOfMassSet = true;
			}
		}

		/// <summary>Back to the centre of the colliders.</summary>
		public void ResetCenterOfMass()
		{
			mb_centerOfMassSet = false;
		}

		public Vector3 worldCenterOfMass
		{
			get { return mb_centerOfMassSet ? transform.TransformPoint(m_centerOfMass) : ColliderCentre(); }
		}

		public void AddForce(Vector3 _force, ForceMode _mode = ForceMode.Force)
		{
			switch (_mode)
			{
				case ForceMode.Force:
					m_pendingForce += _force;
					break;
				case ForceMode.Acceleration:
					m_pendingAcceleration += _force;
					break;
				case ForceMode.Impulse:
					m_pendingImpulse += _force;
					break;
				case ForceMode.VelocityChange:
					m_pendingVelocityChange += _force;
					break;
			}
			WakeUp();
		}

		/// <summary>Torque in world space; the inertia is taken as the mass (a unit body).</summary>
		public void AddTorque(Vector3 _torque, ForceMode _mode = ForceMode.Force)
		{
			switch (_mode)
			{
				case ForceMode.Force:
					m_pendingTorque += _torque;
					break;
				case ForceMode.Acceleration:
					m_pendingAngularAcceleration += _torque;
					break;
				case ForceMode.Impulse:
					m_pendingAngularImpulse += _torque;
					break;
				case ForceMode.VelocityChange:
					m_pendingAngularVelocityChange += _torque;
					break;
			}
			WakeUp();
		}

		public void AddForceAtPosition(Vector3 _force, Vector3 _position, ForceMode _mode = ForceMode.Force)
		{
			AddForce(_force, _mode);
			AddTorque(Vector3.Cross(_position - worldCenterOfMass, _force), _mode);
		}

		public void AddExplosionForce(float _explosionForce, Vector3 _explosionPosition, float _explosionRadius, float _upwardsModifier = 0f, ForceMode _mode = ForceMode.Force)
		{
			Vector3 centre = worldCenterOfMass;
			Vector3 origin = _explosionPosition - Vector3.up * _upwardsModifier;
			Vector3 offset = centre - origin;
			float distance = offset.magnitude;
			if (_explosionRadius > 0f && (centre - _explosionPosition).magnitude > _explosionRadius)
			{
				return;
			}
			float falloff = _explosionRadius > 0f ? Mathf.Clamp01(1f - distance / _explosionRadius) : 1f;
			Vector3 direction = distance > 1e-6f ? offset / distance : Vector3.up;
			AddForce(direction * (_explosionForce * falloff), _mode);
		}

		public void MovePosition(Vector3 _position)
		{
			m_movePosition = _position;
			mb_hasMovePosition = true;
			WakeUp();
		}

		public void MoveRotation(Quaternion _rotation)
		{
			m_moveRotation = _rotation;
			mb_hasMoveRotation = true;
			WakeUp();
		}

		public void Sleep()
		{
			mb_sleeping = true;
			m_velocity = Vector3.zero;
			m_angularVelocity = Vector3.zero;
		}

		public void WakeUp()
		{
			mb_sleeping = false;
			m_slowTime = 0f;
		}

		public bool IsSleeping()
		{
			return mb_sleeping;
		}

		/// <summary>One fixed step of Physics.Simulate.</summary>
		internal void Step(float _step)
		{
			m_lastDisplacement = Vector3.zero;
			Transform t = transform;
			if (mb_hasMovePosition)
			{
				t.position = m_movePosition;
				mb_hasMovePosition = false;
			}
			if (mb_hasMoveRotation)
			{
				t.rotation = m_moveRotation;
				mb_hasMoveRotation = false;
			}
			Vector3 velocityChange = m_pendingVelocityChange + m_pendingImpulse / m_mass + (m_pendingAcceleration + m_pendingForce / m_mass) * _step;
			Vector3 angularVelocityChange = m_pendingAngularVelocityChange + m_pendingAngularImpulse / m_mass + (m_pendingAngularAcceleration + m_pendingTorque / m_mass) * _step;
			bool pushed = velocityChange != Vector3.zero || angularVelocityChange != Vector3.zero;
			if (mb_isKinematic || mb_sleeping)
			{
				ClearPending();
				return;
			}
			m_velocity += velocityChange;
			m_angularVelocity += angularVelocityChange;
			ClearPending();
			if (mb_useGravity)
			{
				m_velocity += Physics.gravity * _step;
			}
			m_velocity *= 1f / (1f + m_drag * _step);
			m_angularVelocity *= 1f / (1f + m_angularDrag * _step);
			ApplyConstraints();
			// The cap here is always 7 rad/s, because this stub has no maxAngularVelocity
			// property. In Unity that limit can be set for each body.
			if (m_angularVelocity.magnitude > c_maxAngularVelocity)
			{
				m_angularVelocity = m_angularVelocity.normalized * c_maxAngularVelocity;
			}
			if (m_velocity != Vector3.zero)
			{
				m_lastDisplacement = m_velocity * _step;
				t.position = t.position + m_lastDisplacement;
			}
			float angularSpeed = m_angularVelocity.magnitude;
			if (angularSpeed > 1e-6f)
			{
				t.rotation = Quaternion.AngleAxis(angularSpeed * _step * Mathf.Rad2Deg, m_angularVelocity / angularSpeed) * t.rotation;
			}
			float energy = 0.5f * (m_velocity.sqrMagnitude + m_angularVelocity.sqrMagnitude);
			if (!pushed && energy < c_sleepThreshold)
			{
				m_slowTime += _step;
				if (m_slowTime >= c_timeToSleep)
				{
					Sleep();
				}
			}
			else
			{
				m_slowTime = 0f;
			}
		}

		private void ApplyConstraints()
		{
			if ((m_constraints & RigidbodyConstraints.FreezePositionX) != 0) { m_velocity.x = 0f; }
			if ((m_constraints & RigidbodyConstraints.FreezePositionY) != 0) { m_velocity.y = 0f; }
			if ((m_constraints & RigidbodyConstraints.FreezePositionZ) != 0) { m_velocity.z = 0f; }
			if ((m_constraints & RigidbodyConstraints.FreezeRotationX) != 0) { m_angularVelocity.x = 0f; }
			if ((m_constraints & RigidbodyConstraints.FreezeRotationY) != 0) { m_angularVelocity.y = 0f; }
			if ((m_constraints & RigidbodyConstraints.FreezeRotationZ) != 0) { m_angularVelocity.z = 0f; }
		}

		private void ClearPending()
		{
			m_pendingForce = Vector3.zero;
			m_pendingAcceleration = Vector3.zero;
			m_pendingImpulse = Vector3.zero;
			m_pendingVelocityChange = Vector3.zero;
			m_pendingTorque = Vector3.zero;
			m_pendingAngularAcceleration = Vector3.zero;
			m_pendingAngularImpulse = Vector3.zero;
			m_pendingAngularVelocityChange = Vector3.zero;
		}

		/// <summary>
		/// Returns the plain average of the world centres of the colliders attached to this body,
		/// or the transform's position if it has none. Unity instead derives the centre of mass
		/// from the colliders' shapes and their mass distribution.
		/// </summary>
		private Vector3 ColliderCentre()
		{
			Collider[] colliders = GetComponentsInChildren<Collider>();
			Vector3 sum = Vector3.zero;
			int count = 0;
			for (int i = 0; i < colliders.Length; ++i)
			{
				if (colliders[i].attachedRigidbody == this)
				{
					sum += colliders[i].GetShape().Center;
					++count;
				}
			}
			return count > 0 ? sum / count : transform.position;
		}
	}
}
