// Stand-in for UnityEngine.Plane: a normalized normal and a distance (points p with Dot(normal, p) + distance = 0).
namespace UnityEngine
{
	public struct Plane
	{
		private Vector3 m_Normal;
		private float m_Distance;

		public Plane(Vector3 _inNormal, Vector3 _inPoint)
		{
			m_Normal = Vector3.Normalize(_inNormal);
			m_Distance = -Vector3.Dot(m_Normal, _inPoint);
		}

		public Plane(Vector3 _inNormal, float _d)
		{
			m_Normal = Vector3.Normalize(_inNormal);
			m_Distance = _d;
		}

		public Plane(Vector3 _a, Vector3 _b, Vector3 _c)
		{
			m_Normal = Vector3.Normalize(Vector3.Cross(_b - _a, _c - _a));
			m_Distance = -Vector3.Dot(m_Normal, _a);
		}

		public Vector3 normal
		{
			get { return m_Normal; }
			set { m_Normal = value; }
		}

		public float distance
		{
			get { return m_Distance; }
			set { m_Distance = value; }
		}

		public void SetNormalAndPosition(Vector3 _inNormal, Vector3 _inPoint)
		{
			m_Normal = Vector3.Normalize(_inNormal);
			m_Distance = -Vector3.Dot(_inNormal, _inPoint);
		}

		public void Set3Points(Vector3 _a, Vector3 _b, Vector3 _c)
		{
			m_Normal = Vector3.Normalize(Vector3.Cross(_b - _a, _c - _a));
			m_Distance = -Vector3.Dot(m_Normal, _a);
		}

		public float GetDistanceToPoint(Vector3 _inPt)
		{
			return Vector3.Dot(m_Normal, _inPt) + m_Distance;
		}

		public bool GetSide(Vector3 _inPt)
		{
			return Vector3.Dot(m_Normal, _inPt) + m_Distance > 0f;
		}

		public bool SameSide(Vector3 _inPt0, Vector3 _inPt1)
		{
			float d0 = GetDistanceToPoint(_inPt0);
			float d1 = GetDistanceToPoint(_inPt1);
			return (d0 > 0f && d1 > 0f) || (d0 <= 0f && d1 <= 0f);
		}

		/// <summary>Distance along the ray to the plane; false when parallel or when the plane is behind (enter then negative).</summary>
		public bool Raycast(Ray _ray, out float _enter)
		{
			float vdot = Vector3.Dot(_ray.direction, m_Normal);
			float ndot = -Vector3.Dot(_ray.origin, m_Normal) - m_Distance;
			if (Mathf.Approximately(vdot, 0f))
			{
				_enter = 0f;
				return false;
			}
			_enter = ndot / vdot;
			return _enter > 0f;
		}
	}
}
