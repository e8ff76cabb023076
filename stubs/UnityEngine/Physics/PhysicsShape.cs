// Stand-in helper (no Unity counterpart): the world-space geometry of a collider (sphere, capsule or oriented box)
// with the ray and overlap tests the physics queries and the contact pass use.
namespace UnityEngine
{
	internal enum PhysicsShapeKind
	{
		Sphere,
		Capsule,
		Box
	}

	internal struct PhysicsShape
	{
		public PhysicsShapeKind m_kind;
		// Sphere and capsule: the segment m_p0..m_p1 (a point for a sphere) swept by m_radius.
		public Vector3 m_p0;
		public Vector3 m_p1;
		public float m_radius;
		// Box: centre, orientation and half extents (scale applied).
		public Vector3 m_center;
		public Quaternion m_rotation;
		public Vector3 m_halfExtents;

		public static PhysicsShape Sphere(Vector3 _center, float _radius)
		{
			PhysicsShape shape = new PhysicsShape();
			shape.m_kind = PhysicsShapeKind.Sphere;
			shape.m_p0 = _center;
			shape.m_p1 = _center;
			shape.m_center = _center;
			shape.m_radius = Mathf.Abs(_radius);
			shape.m_rotation = Quaternion.identity;
			return shape;
		}

		public static PhysicsShape Capsule(Vector3 _p0, Vector3 _p1, float _radius)
		{
			PhysicsShape shape = new PhysicsShape();
			shape.m_kind = PhysicsShapeKind.Capsule;
			shape.m_p0 = _p0;
			shape.m_p1 = _p1;
			shape.m_center = (_p0 + _p1) * 0.5f;
			shape.m_radius = Mathf.Abs(_radius);
			shape.m_rotation = Quaternion.identity;
			return shape;
		}

		public static PhysicsShape Box(Vector3 _center, Quaternion _rotation, Vector3 _halfExtents)
		{
			PhysicsShape shape = new PhysicsShape();
			shape.m_kind = PhysicsShapeKind.Box;
			shape.m_center = _center;
			shape.m_rotation = _rotation;
			shape.m_halfExtents = new Vector3(Mathf.Abs(_halfExtents.x), Mathf.Abs(_halfExtents.y), Mathf.Abs(_halfExtents.z));
			return shape;
		}

		public Vector3 Center { get { return m_center; } }

		public PhysicsShape Translated(Vector3 _offset)
		{
			PhysicsShape moved = this;
			moved.m_center += _offset;
			moved.m_p0 += _offset;
			moved.m_p1 += _offset;
			return moved;
		}

		public Bounds GetBounds()
		{
			if (m_kind == PhysicsShapeKind.Box)
			{
				Vector3 ax = m_rotation * new Vector3(m_halfExtents.x, 0f, 0f);
				Vector3 ay = m_rotation * new Vector3(0f, m_halfExtents.y, 0f);
				Vector3 az = m_rotation * new Vector3(0f, 0f, m_halfExtents.z);
				Vector3 extents = new Vector3(
					Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x),
					Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y),
					Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
				return new Bounds(m_center, extents * 2f);
			}
			Vector3 min = Vector3.Min(m_p0, m_p1) - new Vector3(m_radius, m_radius, m_radius);
			Vector3 max = Vector3.Max(m_p0, m_p1) + new Vector3(m_radius, m_radius, m_radius);
			return new Bounds((min + max) * 0.5f, max - min);
		}

		public Vector3 ClosestPoint(Vector3 _point)
		{
			if (m_kind == PhysicsShapeKind.Box)
			{
				return ClosestPointOnBox(_point);
			}
			Vector3 onSegment = ClosestPointOnSegment(m_p0, m_p1, _point);
			Vector3 offset = _point - onSegment;
			float distance = offset.magnitude;
			if (distance <= m_radius)
			{
				return _point;
			}
			return onSegment + offset * (m_radius / distance);
		}

		public bool Contains(Vector3 _point)
		{
			if (m_kind == PhysicsShapeKind.Box)
			{
				Vector3 local = Quaternion.Inverse(m_rotation) * (_point - m_center);
				return Mathf.Abs(local.x) <= m_halfExtents.x && Mathf.Abs(local.y) <= m_halfExtents.y && Mathf.Abs(local.z) <= m_halfExtents.z;
			}
			return (_point - ClosestPointOnSegment(m_p0, m_p1, _point)).sqrMagnitude <= m_radius * m_radius;
		}

		/// <summary>Ray (normalized direction) against the shape grown by _inflate; false when the origin is inside.</summary>
		public bool Raycast(Vector3 _origin, Vector3 _direction, float _maxDistance, float _inflate, out float _distance, out Vector3 _normal)
		{
			_distance = 0f;
			_normal = Vector3.zero;
			if (m_kind == PhysicsShapeKind.Box)
			{
				return RaycastBox(_origin, _direction, _maxDistance, _inflate, out _distance, out _normal);
			}
			float radius = m_radius + _inflate;
			if ((_origin - ClosestPointOnSegment(m_p0, m_p1, _origin)).sqrMagnitude <= radius * radius)
			{
				return false;
			}
			float best = float.PositiveInfinity;
			float t;
			if (RaySphere(_origin, _direction, m_p0, radius, out t) && t < best)
			{
				best = t;
			}
			if (m_kind == PhysicsShapeKind.Capsule)
			{
				if (RaySphere(_origin, _direction, m_p1, radius, out t) && t < best)
				{
					best = t;
				}
				if (RayCylinder(_origin, _direction, m_p0, m_p1, radius, out t) && t < best)
				{
					best = t;
				}
			}
			if (best > _maxDistance)
			{
				return false;
			}
			Vector3 hitPoint = _origin + _direction * best;
			Vector3 axisPoint = ClosestPointOnSegment(m_p0, m_p1, hitPoint);
			_normal = (hitPoint - axisPoint).normalized;
			_distance = best;
			return true;
		}

		/// <summary>Overlap of two shapes; _normal points from _b towards _a, _point lies between their surfaces.</summary>
		public static bool Overlap(PhysicsShape _a, PhysicsShape _b, out Vector3 _point, out Vector3 _normal)
		{
			_point = Vector3.zero;
			_normal = Vector3.up;
			if (_a.m_kind != PhysicsShapeKind.Box && _b.m_kind != PhysicsShapeKind.Box)
			{
				Vector3 onA;
				Vector3 onB;
				ClosestPointsOfSegments(_a.m_p0, _a.m_p1, _b.m_p0, _b.m_p1, out onA, out onB);
				Vector3 offset = onA - onB;
				float distance = offset.magnitude;
				if (distance > _a.m_radius + _b.m_radius)
				{
					return false;
				}
				_normal = distance > 1e-6f ? offset / distance : FallbackNormal(_a.m_center - _b.m_center);
				_point = ((onA - _normal * _a.m_radius) + (onB + _normal * _b.m_radius)) * 0.5f;
				return true;
			}
			if (_a.m_kind == PhysicsShapeKind.Box && _b.m_kind == PhysicsShapeKind.Box)
			{
				return OverlapBoxes(_a, _b, out _point, out _normal);
			}
			bool boxIsA = _a.m_kind == PhysicsShapeKind.Box;
			PhysicsShape box = boxIsA ? _a : _b;
			PhysicsShape round = boxIsA ? _b : _a;
			Vector3 onBox;
			Vector3 onSegment;
			box.ClosestPointsToSegment(round.m_p0, round.m_p1, out onBox, out onSegment);
			Vector3 delta = onSegment - onBox;
			float gap = delta.magnitude;
			if (gap > round.m_radius)
			{
				return false;
			}
			// Normal from the box towards the round shape.
			Vector3 normal = gap > 1e-6f ? delta / gap : box.PenetrationNormal(onSegment);
			_point = onBox;
			_normal = boxIsA ? -normal : normal;
			return true;
		}

		// ---- box helpers ----

		private Vector3 ClosestPointOnBox(Vector3 _point)
		{
			Vector3 local = Quaternion.Inverse(m_rotation) * (_point - m_center);
			local.x = Mathf.Clamp(local.x, -m_halfExtents.x, m_halfExtents.x);
			local.y = Mathf.Clamp(local.y, -m_halfExtents.y, m_halfExtents.y);
			local.z = Mathf.Clamp(local.z, -m_halfExtents.z, m_halfExtents.z);
			return m_center + m_rotation * local;
		}

		private void ClosestPointsToSegment(Vector3 _p0, Vector3 _p1, out Vector3 _onBox, out Vector3 _onSegment)
		{
			// Alternating projections between two convex sets converge to their closest points.
			_onSegment = ClosestPointOnSegment(_p0, _p1, m_center);
			_onBox = ClosestPointOnBox(_onSegment);
			for (int i = 0; i < 16; ++i)
			{
				Vector3 nextSegment = ClosestPointOnSegment(_p0, _p1, _onBox);
				Vector3 nextBox = ClosestPointOnBox(nextSegment);
				bool settled = (nextSegment - _onSegment).sqrMagnitude < 1e-10f && (nextBox - _onBox).sqrMagnitude < 1e-10f;
				_onSegment = nextSegment;
				_onBox = nextBox;
				if (settled)
				{
					break;
				}
			}
		}

		private Vector3 PenetrationNormal(Vector3 _inside)
		{
			Vector3 local = Quaternion.Inverse(m_rotation) * (_inside - m_center);
			float dx = m_halfExtents.x - Mathf.Abs(local.x);
			float dy = m_halfExtents.y - Mathf.Abs(local.y);
			float dz = m_halfExtents.z - Mathf.Abs(local.z);
			Vector3 axis;
			if (dx <= dy && dx <= dz)
			{
				axis = new Vector3(local.x >= 0f ? 1f : -1f, 0f, 0f);
			}
			else if (dy <= dz)
			{
				axis = new Vector3(0f, local.y >= 0f ? 1f : -1f, 0f);
			}
			else
			{
				axis = new Vector3(0f, 0f, local.z >= 0f ? 1f : -1f);
			}
			return m_rotation * axis;
		}

		private bool RaycastBox(Vector3 _origin, Vector3 _direction, float _maxDistance, float _inflate, out float _distance, out Vector3 _normal)
		{
			_distance = 0f;
			_normal = Vector3.zero;
			Quaternion inverse = Quaternion.Inverse(m_rotation);
			Vector3 o = inverse * (_origin - m_center);
			Vector3 d = inverse * _direction;
			Vector3 h = m_halfExtents + new Vector3(_inflate, _inflate, _inflate);
			if (Mathf.Abs(o.x) <= h.x && Mathf.Abs(o.y) <= h.y && Mathf.Abs(o.z) <= h.z)
			{
				return false;
			}
			float tEnter = float.NegativeInfinity;
			float tExit = float.PositiveInfinity;
			int enterAxis = -1;
			for (int axis = 0; axis < 3; ++axis)
			{
				float oa = o[axis];
				float da = d[axis];
				float ha = h[axis];
				if (Mathf.Abs(da) < 1e-9f)
				{
					if (oa < -ha || oa > ha)
					{
						return false;
					}
					continue;
				}
				float t1 = (-ha - oa) / da;
				float t2 = (ha - oa) / da;
				if (t1 > t2)
				{
					float swap = t1;
					t1 = t2;
					t2 = swap;
				}
				if (t1 > tEnter)
				{
					tEnter = t1;
					enterAxis = axis;
				}
				if (t2 < tExit)
				{
					tExit = t2;
				}
				if (tEnter > tExit)
				{
					return false;
				}
			}
			if (enterAxis < 0 || tEnter < 0f || tEnter > _maxDistance)
			{
				return false;
			}
			Vector3 localNormal = Vector3.zero;
			localNormal[enterAxis] = d[enterAxis] > 0f ? -1f : 1f;
			_normal = m_rotation * localNormal;
			_distance = tEnter;
			return true;
		}

		/// <summary>
		/// Two overlapping boxes give one contact point, midway between each box's point nearest
		/// the other's centre, and the normal of the axis with the least overlap. Unity's contact
		/// generation can report several points along a touching face.
		/// </summary>
		private static bool OverlapBoxes(PhysicsShape _a, PhysicsShape _b, out Vector3 _point, out Vector3 _normal)
		{
			_point = Vector3.zero;
			_normal = Vector3.up;
			Vector3[] axesA = { _a.m_rotation * Vector3.right, _a.m_rotation * Vector3.up, _a.m_rotation * Vector3.forward };
			Vector3[] axesB = { _b.m_rotation * Vector3.right, _b.m_rotation * Vector3.up, _b.m_rotation * Vector3.forward };
			Vector3 between = _a.m_center - _b.m_center;
			float bestOverlap = float.PositiveInfinity;
			Vector3 bestAxis = Vector3.up;
			for (int i = 0; i < 15; ++i)
			{
				Vector3 axis;
				if (i < 3)
				{
					axis = axesA[i];
				}
				else if (i < 6)
				{
					axis = axesB[i - 3];
				}
				else
				{
					axis = Vector3.Cross(axesA[(i - 6) / 3], axesB[(i - 6) % 3]);
					if (axis.sqrMagnitude < 1e-8f)
					{
						continue;
					}
					axis.Normalize();
				}
				float ra = ProjectedRadius(_a, axesA, axis);
				float rb = ProjectedRadius(_b, axesB, axis);
				float distance = Vector3.Dot(between, axis);
				float overlap = ra + rb - Mathf.Abs(distance);
				if (overlap < 0f)
				{
					return false;
				}
				if (overlap < bestOverlap)
				{
					bestOverlap = overlap;
					bestAxis = distance >= 0f ? axis : -axis;
				}
			}
			_normal = bestAxis;
			Vector3 onB = _b.ClosestPointOnBox(_a.m_center);
			Vector3 onA = _a.ClosestPointOnBox(_b.m_center);
			_point = (onA + onB) * 0.5f;
			return true;
		}

		private static float ProjectedRadius(PhysicsShape _box, Vector3[] _axes, Vector3 _axis)
		{
			return _box.m_halfExtents.x * Mathf.Abs(Vector3.Dot(_axes[0], _axis))
				+ _box.m_halfExtents.y * Mathf.Abs(Vector3.Dot(_axes[1], _axis))
				+ _box.m_halfExtents.z * Mathf.Abs(Vector3.Dot(_axes[2], _axis));
		}

		// ---- segment and ray helpers ----

		public static Vector3 ClosestPointOnSegment(Vector3 _a, Vector3 _b, Vector3 _point)
		{
			Vector3 ab = _b - _a;
			float lengthSq = ab.sqrMagnitude;
			if (lengthSq < 1e-12f)
			{
				return _a;
			}
			float t = Mathf.Clamp01(Vector3.Dot(_point - _a, ab) / lengthSq);
			return _a + ab * t;
		}

		private static void ClosestPointsOfSegments(Vector3 _p1, Vector3 _q1, Vector3 _p2, Vector3 _q2, out Vector3 _c1, out Vector3 _c2)
		{
			Vector3 d1 = _q1 - _p1;
			Vector3 d2 = _q2 - _p2;
			Vector3 r = _p1 - _p2;
			float a = Vector3.Dot(d1, d1);
			float e = Vector3.Dot(d2, d2);
			float f = Vector3.Dot(d2, r);
			float s;
			float t;
			if (a < 1e-12f && e < 1e-12f)
			{
				_c1 = _p1;
				_c2 = _p2;
				return;
			}
			if (a < 1e-12f)
			{
				s = 0f;
				t = Mathf.Clamp01(f / e);
			}
			else
			{
				float c = Vector3.Dot(d1, r);
				if (e < 1e-12f)
				{
					t = 0f;
					s = Mathf.Clamp01(-c / a);
				}
				else
				{
					float b = Vector3.Dot(d1, d2);
					float denom = a * e - b * b;
					s = denom > 1e-12f ? Mathf.Clamp01((b * f - c * e) / denom) : 0f;
					t = (b * s + f) / e;
					if (t < 0f)
					{
						t = 0f;
						s = Mathf.Clamp01(-c / a);
					}
					else if (t > 1f)
					{
						t = 1f;
						s = Mathf.Clamp01((b - c) / a);
					}
				}
			}
			_c1 = _p1 + d1 * s;
			_c2 = _p2 + d2 * t;
		}

		private static bool RaySphere(Vector3 _origin, Vector3 _direction, Vector3 _center, float _radius, out float _t)
		{
			_t = 0f;
			Vector3 m = _origin - _center;
			float b = Vector3.Dot(m, _direction);
			float c = Vector3.Dot(m, m) - _radius * _radius;
			if (c > 0f && b > 0f)
			{
				return false;
			}
			float discriminant = b * b - c;
			if (discriminant < 0f)
			{
				return false;
			}
			_t = Mathf.Max(0f, -b - Mathf.Sqrt(discriminant));
			return true;
		}

		private static bool RayCylinder(Vector3 _origin, Vector3 _direction, Vector3 _p0, Vector3 _p1, float _radius, out float _t)
		{
			_t = 0f;
			Vector3 axis = _p1 - _p0;
			float length = axis.magnitude;
			if (length < 1e-6f)
			{
				return false;
			}
			axis /= length;
			Vector3 m = _origin - _p0;
			Vector3 dPerp = _direction - axis * Vector3.Dot(_direction, axis);
			Vector3 mPerp = m - axis * Vector3.Dot(m, axis);
			float a = Vector3.Dot(dPerp, dPerp);
			if (a < 1e-12f)
			{
				return false;
			}
			float b = Vector3.Dot(dPerp, mPerp);
			float c = Vector3.Dot(mPerp, mPerp) - _radius * _radius;
			float discriminant = b * b - a * c;
			if (discriminant < 0f)
			{
				return false;
			}
			float t = (-b - Mathf.Sqrt(discriminant)) / a;
			if (t < 0f)
			{
				return false;
			}
			float along = Vector3.Dot(m + _direction * t, axis);
			if (along < 0f || along > length)
			{
				return false;
			}
			_t = t;
			return true;
		}

		private static Vector3 FallbackNormal(Vector3 _direction)
		{
			return _direction.sqrMagnitude > 1e-12f ? _direction.normalized : Vector3.up;
		}
	}
}
