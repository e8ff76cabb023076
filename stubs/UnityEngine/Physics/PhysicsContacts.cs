// Stand-in helper (no Unity counterpart): the contact pass of Physics.Simulate. It finds the overlapping collider
// pairs, keeps them from step to step and sends OnTriggerEnter/Stay/Exit and OnCollisionEnter/Stay/Exit as Unity's
// rules say: a trigger pair needs a rigidbody on one side, a collision pair a non-kinematic rigidbody and no trigger.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class PhysicsContacts
	{
		private sealed class Pair
		{
			public Collider m_a;
			public Collider m_b;
			public bool mb_trigger;
			public int m_stamp;
			// Contact seen from m_a: the normal points from m_b towards m_a.
			public Vector3 m_point;
			public Vector3 m_normal;
			public Rigidbody m_bodyA;
			public Rigidbody m_bodyB;
		}

		private struct PairKey
		{
			public Collider m_a;
			public Collider m_b;

			public PairKey(Collider _a, Collider _b)
			{
				m_a = _a;
				m_b = _b;
			}
		}

		private sealed class PairKeyComparer : IEqualityComparer<PairKey>
		{
			public bool Equals(PairKey _x, PairKey _y)
			{
				return (ReferenceEquals(_x.m_a, _y.m_a) && ReferenceEquals(_x.m_b, _y.m_b))
					|| (ReferenceEquals(_x.m_a, _y.m_b) && ReferenceEquals(_x.m_b, _y.m_a));
			}

			public int GetHashCode(PairKey _key)
			{
				return RuntimeHelpers.GetHashCode(_key.m_a) ^ RuntimeHelpers.GetHashCode(_key.m_b);
			}
		}

		private struct Entry
		{
			public Collider m_collider;
			public Rigidbody m_body;
			public PhysicsShape m_shape;
			public Bounds m_bounds;
			// The body's move during this step: the shape is also tested along it, so that fast bodies do not pass
			// through thin colliders between two steps.
			public Vector3 m_sweep;
		}

		private struct Message
		{
			public Collider m_self;
			public string m_name;
			public object m_argument;
		}

		private static readonly Dictionary<PairKey, Pair> s_pairs = new Dictionary<PairKey, Pair>(new PairKeyComparer());
		private static int s_stamp;

		internal static void Update()
		{
			++s_stamp;
			List<Entry> entries = CollectEntries();
			List<Message> enters = new List<Message>();
			List<Message> stays = new List<Message>();
			List<Message> exits = new List<Message>();

			for (int i = 0; i < entries.Count; ++i)
			{
				Entry a = entries[i];
				if (a.m_body == null)
				{
					continue;
				}
				for (int j = 0; j < entries.Count; ++j)
				{
					Entry b = entries[j];
					if (j == i || (b.m_body != null && j < i) || ReferenceEquals(a.m_body, b.m_body))
					{
						continue;
					}
					bool trigger = a.m_collider.isTrigger || b.m_collider.isTrigger;
					bool collision = !trigger && (!a.m_body.isKinematic || (b.m_body != null && !b.m_body.isKinematic));
					if (!trigger && !collision)
					{
						continue;
					}
					Vector3 point;
					Vector3 normal;
					if (!Touch(a, b, out point, out normal))
					{
						continue;
					}
					PairKey key = new PairKey(a.m_collider, b.m_collider);
					Pair pair;
					if (s_pairs.TryGetValue(key, out pair) && pair.mb_trigger != trigger)
					{
						s_pairs.Remove(key);
						QueueExit(pair, exits);
						pair = null;
					}
					bool entered = pair == null;
					if (entered)
					{
						pair = new Pair();
						pair.m_a = a.m_collider;
						pair.m_b = b.m_collider;
						pair.mb_trigger = trigger;
						s_pairs.Add(key, pair);
					}
					bool swapped = !ReferenceEquals(pair.m_a, a.m_collider);
					pair.m_stamp = s_stamp;
					pair.m_point = point;
					pair.m_normal = swapped ? -normal : normal;
					pair.m_bodyA = swapped ? b.m_body : a.m_body;
					pair.m_bodyB = swapped ? a.m_body : b.m_body;
					Queue(pair, entered ? "Enter" : "Stay", entered ? enters : stays);
				}
			}

			List<PairKey> gone = new List<PairKey>();
			foreach (KeyValuePair<PairKey, Pair> item in s_pairs)
			{
				if (item.Value.m_stamp != s_stamp)
				{
					gone.Add(item.Key);
				}
			}
			for (int i = 0; i < gone.Count; ++i)
			{
				QueueExit(s_pairs[gone[i]], exits);
				s_pairs.Remove(gone[i]);
			}

			Dispatch(enters);
			Dispatch(stays);
			Dispatch(exits);
		}

		internal static void Clear()
		{
			s_pairs.Clear();
		}

		/// <summary>Overlap of the pair; a pair that moved during the step is tested at points along the move, earliest
		/// first (the first touch gives the contact), down to the end of the step.</summary>
		private static bool Touch(Entry _a, Entry _b, out Vector3 _point, out Vector3 _normal)
		{
			_point = Vector3.zero;
			_normal = Vector3.up;
			Vector3 sweep = _a.m_sweep - _b.m_sweep;
			Bounds reach = _a.m_bounds;
			reach.Encapsulate(new Bounds(_a.m_bounds.center - sweep, _a.m_bounds.size));
			if (!reach.Intersects(_b.m_bounds))
			{
				return false;
			}
			float distance = sweep.magnitude;
			int samples = 1;
			if (distance > 1e-6f)
			{
				Vector3 sizeA = _a.m_bounds.size;
				Vector3 sizeB = _b.m_bounds.size;
				float thinnest = Mathf.Min(Mathf.Min(sizeA.x, Mathf.Min(sizeA.y, sizeA.z)), Mathf.Min(sizeB.x, Mathf.Min(sizeB.y, sizeB.z)));
				samples = Mathf.Clamp(Mathf.CeilToInt(distance / Mathf.Max(1e-3f, 0.5f * thinnest)), 1, 32);
			}
			for (int i = samples - 1; i >= 0; --i)
			{
				PhysicsShape shape = i == 0 ? _a.m_shape : _a.m_shape.Translated(-sweep * ((float)i / samples));
				if (PhysicsShape.Overlap(shape, _b.m_shape, out _point, out _normal))
				{
					return true;
				}
			}
			return false;
		}

		private static List<Entry> CollectEntries()
		{
			List<Entry> entries = new List<Entry>();
			Collider[] colliders = Object.FindObjectsOfType<Collider>();
			for (int i = 0; i < colliders.Length; ++i)
			{
				Collider collider = colliders[i];
				if (collider == null || !collider.enabled || !collider.gameObject.activeInHierarchy)
				{
					continue;
				}
				Entry entry = new Entry();
				entry.m_collider = collider;
				entry.m_body = collider.attachedRigidbody;
				if (entry.m_body != null && !entry.m_body.detectCollisions)
				{
					continue;
				}
				entry.m_shape = collider.GetShape();
				entry.m_bounds = entry.m_shape.GetBounds();
				// Every rigidbody's move is swept here, whatever its settings. Unity tests swept
				// motion only for bodies whose collisionDetectionMode asks for continuous
				// detection, so in Unity a fast discrete body can pass through a thin collider
				// that this stub still reports.
				entry.m_sweep = entry.m_body != null ? entry.m_body.m_lastDisplacement : Vector3.zero;
				entries.Add(entry);
			}
			return entries;
		}

		private static void QueueExit(Pair _pair, List<Message> _exits)
		{
			Queue(_pair, "Exit", _exits);
		}

		private static void Queue(Pair _pair, string _phase, List<Message> _messages)
		{
			string name = (_pair.mb_trigger ? "OnTrigger" : "OnCollision") + _phase;
			object forA;
			object forB;
			if (_pair.mb_trigger)
			{
				forA = _pair.m_b;
				forB = _pair.m_a;
			}
			else
			{
				forA = MakeCollision(_pair, false);
				forB = MakeCollision(_pair, true);
			}
			Message toA = new Message();
			toA.m_self = _pair.m_a;
			toA.m_name = name;
			toA.m_argument = forA;
			_messages.Add(toA);
			Message toB = new Message();
			toB.m_self = _pair.m_b;
			toB.m_name = name;
			toB.m_argument = forB;
			_messages.Add(toB);
		}

		private static Collision MakeCollision(Pair _pair, bool _forB)
		{
			Collider self = _forB ? _pair.m_b : _pair.m_a;
			Collider other = _forB ? _pair.m_a : _pair.m_b;
			Rigidbody selfBody = _forB ? _pair.m_bodyB : _pair.m_bodyA;
			Rigidbody otherBody = _forB ? _pair.m_bodyA : _pair.m_bodyB;
			Vector3 normal = _forB ? -_pair.m_normal : _pair.m_normal;
			Vector3 selfVelocity = selfBody != null ? selfBody.velocity : Vector3.zero;
			Vector3 otherVelocity = otherBody != null ? otherBody.velocity : Vector3.zero;
			Vector3 relative = otherVelocity - selfVelocity;
			float inverseMass = InverseMass(selfBody) + InverseMass(otherBody);
			float approach = Mathf.Abs(Vector3.Dot(relative, normal));

			Collision collision = new Collision();
			collision.m_collider = other;
			collision.m_rigidbody = otherBody;
			collision.m_relativeVelocity = relative;
			// The impulse is estimated as the approach speed along the normal divided by the
			// summed inverse masses, as if the bodies stopped dead along it. Unity reports the
			// impulse its solver actually applied to resolve the contact.
			collision.m_impulse = inverseMass > 0f ? normal * (approach / inverseMass) : Vector3.zero;
			ContactPoint contact = new ContactPoint();
			contact.m_point = _pair.m_point;
			contact.m_normal = normal;
			contact.m_thisCollider = self;
			contact.m_otherCollider = other;
			// Only the single contact found by Touch is reported, while Unity can give several
			// contact points for one collision.
			collision.m_contacts = new ContactPoint[] { contact };
			return collision;
		}

		private static float InverseMass(Rigidbody _body)
		{
			return _body != null && !_body.isKinematic ? 1f / _body.mass : 0f;
		}

		/// <summary>Sends each message to the collider's object and, when the collider belongs to a rigidbody on
		/// another object, to that object too. A destroyed collider's side gets nothing.</summary>
		private static void Dispatch(List<Message> _messages)
		{
			for (int i = 0; i < _messages.Count; ++i)
			{
				Collider self = _messages[i].m_self;
				if (self == null)
				{
					continue;
				}
				GameObject owner = self.gameObject;
				if (owner == null)
				{
					continue;
				}
				owner.SendMessage(_messages[i].m_name, _messages[i].m_argument, SendMessageOptions.DontRequireReceiver);
				if (self == null)
				{
					continue;
				}
				Rigidbody body = self.attachedRigidbody;
				if (body != null && body.gameObject != owner)
				{
					body.gameObject.SendMessage(_messages[i].m_name, _messages[i].m_argument, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}
}
