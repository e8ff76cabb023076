// Stand-in for UnityEngine.Bounds: an axis-aligned box (center, extents) with Unity's containment and intersection tests.
namespace UnityEngine
{
	public struct Bounds
	{
		private Vector3 m_Center;
		private Vector3 m_Extents;

		public Bounds(Vector3 _center, Vector3 _size)
		{
			m_Center = _center;
			m_Extents = _size * 0.5f;
		}

		public Vector3 center
		{
			get { return m_Center; }
			set { m_Center = value; }
		}

		public Vector3 size
		{
			get { return m_Extents * 2f; }
			set { m_Extents = value * 0.5f; }
		}

		public Vector3 extents
		{
			get { return m_Extents; }
			set { m_Extents = value; }
		}

		public Vector3 min
		{
			get { return m_Center - m_Extents; }
			set { SetMinMax(value, max); }
		}

		public Vector3 max
		{
			get { return m_Center + m_Extents; }
			set { SetMinMax(min, value); }
		}

		public void SetMinMax(Vector3 _min, Vector3 _max)
		{
			m_Extents = (_max - _min) * 0.5f;
			m_Center = _min + m_Extents;
		}

		public void Encapsulate(Vector3 _point)
		{
			SetMinMax(Vector3.Min(min, _point), Vector3.Max(max, _point));
		}

		public void Encapsulate(Bounds _bounds)
		{
			Encapsulate(_bounds.center - _bounds.extents);
			Encapsulate(_bounds.center + _bounds.extents);
		}

		public void Expand(float _amount)
		{
			_amount *= 0.5f;
			m_Extents += new Vector3(_amount, _amount, _amount);
		}

		public void Expand(Vector3 _amount)
		{
			m_Extents += _amount * 0.5f;
		}

		public bool Intersects(Bounds _bounds)
		{
			Vector3 aMin = min, aMax = max, bMin = _bounds.min, bMax = _bounds.max;
			return aMin.x <= bMax.x && aMax.x >= bMin.x && aMin.y <= bMax.y && aMax.y >= bMin.y && aMin.z <= bMax.z && aMax.z >= bMin.z;
		}

		/// <summary>True when the point is inside or on the box.</summary>
		public bool Contains(Vector3 _point)
		{
			Vector3 aMin = min, aMax = max;
			return _point.x >= aMin.x && _point.x <= aMax.x && _point.y >= aMin.y && _point.y <= aMax.y && _point.z >= aMin.z && _point.z <= aMax.z;
		}

		/// <summary>The squared distance from the point to the box (0 inside).</summary>
		public float SqrDistance(Vector3 _point)
		{
			float sqrDistance = 0f;
			for (int i = 0; i < 3; i++)
			{
				float closest = _point[i] - m_Center[i];
				if (closest < -m_Extents[i])
				{
					float delta = closest + m_Extents[i];
					sqrDistance += delta * delta;
				}
				else if (closest > m_Extents[i])
				{
					float delta = closest - m_Extents[i];
					sqrDistance += delta * delta;
				}
			}
			return sqrDistance;
		}

		/// <summary>The point of the box nearest to _point (the point itself when inside).</summary>
		public Vector3 ClosestPoint(Vector3 _point)
		{
			Vector3 res = _point;
			Vector3 aMin = min, aMax = max;
			for (int i = 0; i < 3; i++)
			{
				res[i] = Mathf.Clamp(_point[i], aMin[i], aMax[i]);
			}
			return res;
		}

		public bool IntersectRay(Ray _ray)
		{
			float distance;
			return IntersectRay(_ray, out distance);
		}

		/// <summary>Slab test; _distance is where the ray enters the box (negative when the origin is inside).</summary>
		public bool IntersectRay(Ray _ray, out float _distance)
		{
			float tmin = float.NegativeInfinity;
			float tmax = float.PositiveInfinity;
			Vector3 t = m_Center - _ray.origin;
			Vector3 d = _ray.direction;
			_distance = 0f;
			for (int i = 0; i < 3; i++)
			{
				if (Mathf.Abs(d[i]) > 1E-06f)
				{
					float f = 1f / d[i];
					float t0 = (t[i] + m_Extents[i]) * f;
					float t1 = (t[i] - m_Extents[i]) * f;
					if (t0 < t1)
					{
						if (t0 > tmin)
						{
							tmin = t0;
						}
						if (t1 < tmax)
						{
							tmax = t1;
						}
					}
					else
					{
						if (t1 > tmin)
						{
							tmin = t1;
						}
						if (t0 < tmax)
						{
							tmax = t0;
						}
					}
					if (tmin > tmax || tmax < 0f)
					{
						return false;
					}
				}
				else if (-t[i] - m_Extents[i] > 0f || -t[i] + m_Extents[i] < 0f)
				{
					return false;
				}
			}
			_distance = tmin;
			return true;
		}

		public static bool operator ==(Bounds _lhs, Bounds _rhs)
		{
			return _lhs.center == _rhs.center && _lhs.extents == _rhs.extents;
		}

		public static bool operator !=(Bounds _lhs, Bounds _rhs) { return !(_lhs == _rhs); }

		public override bool Equals(object _other)
		{
			if (!(_other is Bounds))
			{
				return false;
			}
			Bounds b = (Bounds)_other;
			return m_Center.Equals(b.m_Center) && m_Extents.Equals(b.m_Extents);
		}

		public override int GetHashCode()
		{
			return m_Center.GetHashCode() ^ (m_Extents.GetHashCode() << 2);
		}

		public override string ToString()
		{
			return "Center: " + m_Center + ", Extents: " + m_Extents;
		}
	}
}
