// Stand-in for UnityEngine.Physics: gravity, the ray/sphere queries against the enabled colliders of active objects
// (by geometry, layer mask and trigger interaction, nearest first) and Simulate, the fixed step the frame loop calls.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Physics
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
		public const int AllLayers = ~0;

		private static Vector3 s_gravity = new Vector3(0f, -9.81f, 0f);
		private static bool sb_queriesHitTriggers = true;

		static Physics()
		{
			Engine.onReset += ResetState;
		}

		public static Vector3 gravity { get { return s_gravity; } set { s_gravity = value; } }
		public static bool queriesHitTriggers { get { return sb_queriesHitTriggers; } set { sb_queriesHitTriggers = value; } }

		// ---- Raycast ----

		public static bool Raycast(Vector3 _origin, Vector3 _direction, float _maxDistance = Mathf.Infinity, int _layerMask = DefaultRaycastLayers, QueryTriggerInteraction _queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			RaycastHit hit;
			return Cast(_origin, _direction, 0f, out hit, _maxDistance, _layerMask, _queryTriggerInteraction);
		}

		public static bool Raycast(Vector3 _origin, Vector3 _direction, out RaycastHit _hitInfo, float _maxDistance = Mathf.Infinity, int _layerMask = DefaultRaycastLayers, QueryTriggerInteraction _queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Cast(_origin, _direction, 0f, out _hitInfo, _maxDistance, _layerMask, _queryTriggerInteraction);
		}

		public static bool Raycast(Ray _ray, float _maxDistance = Mathf.Infinity, int _layerMask = DefaultRaycastLayers, QueryTriggerInteraction _queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			RaycastHit hit;
			return Cast(_ray.origin, _ray.direction, 0f, out hit, _maxDistance, _layerMask, _queryTriggerInteraction);
		}

		public static bool Raycast(Ray _ray, out RaycastHit _hitInfo, float _maxDistance = Mathf.Infinity, int _layerMask = DefaultRaycastLayers, QueryTriggerInteraction _queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Cast(_ray.origin, _ray.direction, 0f, out _hitInfo, _maxDistance, _layerMask, _queryTriggerInteraction);
		}

		public static RaycastHit[] RaycastAll(Ray _ray, float _maxDistance = Mathf.Infinity, int _layerMask = DefaultRaycastLayers, QueryTriggerInteraction _queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return CastAll(_ray.origin, _ray.direction, 0f, _maxDistance, _layerMask, _queryTriggerInteraction).ToArray();
		}

		public static RaycastHit[] RaycastAll(Vector3 _origin, Vector3 _direction, float _maxDistance = Mathf.Infinity, int _layerMask = DefaultRaycastLayers, QueryTriggerInteraction _queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return CastAll(_origin, _direction, 0f, _maxDistance, _layerMask, _queryTriggerInteraction).ToArray();
		}

		// ---- SphereCast ----

		public static bool SphereCast(Vector3 _origin, float _radius, Vector3 _direction, out RaycastHit _hitInfo, float _maxDistance = Mathf.Infinity, int _layerMask = DefaultRaycastLayers, QueryTriggerInteraction _queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Cast(_origin, _direction, _radius, out _hitInfo, _maxDistance, _layerMask, _queryTriggerInteraction);
		}

		public static bool SphereCast(Ray _ray, float _radius, float _maxDistance = Mathf.Infinity, int _layerMask = DefaultRaycastLayers, QueryTriggerInteraction _queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			RaycastHit hit;
			return Cast(_ray.origin, _ray.direction, _radius, out hit, _maxDistance, _layerMask, _queryTriggerInteraction);
		}

		public static bool SphereCast(Ray _ray, float _radius, out RaycastHit _hitInfo, float _maxDistance = Mathf.Infinity, int _layerMask = DefaultRaycastLayers, QueryTriggerInteraction _queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Cast(_ray.origin, _ray.direction, _radius, out _hitInfo, _maxDistance, _layerMask, _queryTriggerInteraction);
		}

		public static RaycastHit[] SphereCastAll(Vector3 _origin, float _radius, Vector3 _direction, float _maxDistance = Mathf.Infinity, int _layerMask = DefaultRaycastLayers, QueryTriggerInteraction _queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return CastAll(_origin, _direction, _radius, _maxDistance, _layerMask, _queryTriggerInteraction).ToArray();
		}

		public static RaycastHit[] SphereCastAll(Ray _ray, float _radius, float _maxDistance = Mathf.Infinity, int _layerMask = DefaultRaycastLayers, QueryTriggerInteraction _queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return CastAll(_ray.origin, _ray.direction, _radius, _maxDistance, _layerMask, _queryTriggerInteraction).ToArray();
		}

		// ---- Overlap ----

		public static Collider[] OverlapSphere(Vector3 _position, float _radius, int _layerMask = AllLayers, QueryTriggerInteraction _queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			List<Collider> result = new List<Collider>();
			PhysicsShape sphere = PhysicsShape.Sphere(_position, _radius);
			Collider[] colliders = Object.FindObjectsOfType<Collider>();
			for (int i = 0; i < colliders.Length; ++i)
			{
				Collider collider = colliders[i];
				if (!IsQueryable(collider, _layerMask, _queryTriggerInteraction))
				{
					continue;
				}
				Vector3 point;
				Vector3 normal;
				if (PhysicsShape.Overlap(collider.GetShape(), sphere, out point, out normal))
				{
					result.Add(collider);
				}
			}
			return result.ToArray();
		}

		// ---- Simulation ----

		/// <summary>Called by the frame loop once per fixed step, after FixedUpdate: moves the non-kinematic rigidbodies,
		/// then sends the trigger and collision messages of the overlapping collider pairs.</summary>
		public static void Simulate(float _step)
		{
			Rigidbody[] bodies = Object.FindObjectsOfType<Rigidbody>();
			for (int i = 0; i < bodies.Length; ++i)
			{
				if (bodies[i] != null)
				{
					bodies[i].Step(_step);
				}
			}
			PhysicsContacts.Update();
		}

		/// <summary>Engine.Reset: Unity's defaults back, no contact pair remembered.</summary>
		private static void ResetState()
		{
			s_gravity = new Vector3(0f, -9.81f, 0f);
			sb_queriesHitTriggers = true;
			PhysicsContacts.Clear();
		}

		// ---- queries ----

		internal static bool IsQueryable(Collider _collider, int _layerMask, QueryTriggerInteraction _queryTriggerInteraction)
		{
			if (_collider == null || !_collider.enabled)
			{
				return false;
			}
			GameObject owner = _collider.gameObject;
			if (owner == null || !owner.activeInHierarchy || (_layerMask & (1 << owner.layer)) == 0)
			{
				return false;
			}
			if (_collider.isTrigger)
			{
				bool hitTriggers = _queryTriggerInteraction == QueryTriggerInteraction.UseGlobal ? sb_queriesHitTriggers : _queryTriggerInteraction == QueryTriggerInteraction.Collide;
				if (!hitTriggers)
				{
					return false;
				}
			}
			return true;
		}

		private static bool Cast(Vector3 _origin, Vector3 _direction, float _radius, out RaycastHit _hitInfo, float _maxDistance, int _layerMask, QueryTriggerInteraction _queryTriggerInteraction)
		{
			List<RaycastHit> hits = CastAll(_origin, _direction, _radius, _maxDistance, _layerMask, _queryTriggerInteraction);
			_hitInfo = hits.Count > 0 ? hits[0] : new RaycastHit();
			return hits.Count > 0;
		}

		/// <summary>Every collider the ray (or the swept sphere) meets within _maxDistance, nearest first; colliders that
		/// contain the origin are not met, as in Unity.</summary>
		private static List<RaycastHit> CastAll(Vector3 _origin, Vector3 _direction, float _radius, float _maxDistance, int _layerMask, QueryTriggerInteraction _queryTriggerInteraction)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			if (_direction.sqrMagnitude < 1e-12f || _maxDistance < 0f)
			{
				return hits;
			}
			Vector3 direction = _direction.normalized;
			Collider[] colliders = Object.FindObjectsOfType<Collider>();
			for (int i = 0; i < colliders.Length; ++i)
			{
				Collider collider = colliders[i];
				if (!IsQueryable(collider, _layerMask, _queryTriggerInteraction))
				{
					continue;
				}
				float distance;
				Vector3 normal;
				if (!collider.GetShape().Raycast(_origin, direction, _maxDistance, _radius, out distance, out normal))
				{
					continue;
				}
				RaycastHit hit = new RaycastHit();
				hit.m_distance = distance;
				hit.m_normal = normal;
				hit.m_point = _origin + direction * distance - normal * _radius;
				hit.m_collider = collider;
				hits.Add(hit);
			}
			// This stub sorts the hits nearest first, so Cast can take element 0 as the nearest
			// hit. Unity returns the arrays of RaycastAll and SphereCastAll in no set order.
			hits.Sort((_a, _b) => _a.m_distance.CompareTo(_b.m_distance));
			return hits;
		}
	}
}
