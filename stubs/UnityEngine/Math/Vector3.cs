// Stand-in for UnityEngine.Vector3: Unity's 3D vector with its formulas (approximate ==, 1E-05 normalize threshold).
using System;

namespace UnityEngine
{
	public struct Vector3
	{
		public const float kEpsilon = 1E-05f;

		public float x;
		public float y;
		public float z;

		public Vector3(float _x, float _y, float _z)
		{
			x = _x;
			y = _y;
			z = _z;
		}

		public Vector3(float _x, float _y)
		{
			x = _x;
			y = _y;
			z = 0f;
		}

		public float this[int _index]
		{
			get
			{
				switch (_index)
				{
					case 0: return x;
					case 1: return y;
					case 2: return z;
					default: throw new IndexOutOfRangeException("Invalid Vector3 index!");
				}
			}
			set
			{
				switch (_index)
				{
					case 0: x = value; break;
					case 1: y = value; break;
					case 2: z = value; break;
					default: throw new IndexOutOfRangeException("Invalid Vector3 index!");
				}
			}
		}

		public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
		public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
		public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
		public static Vector3 down { get { return new Vector3(0f, -1f, 0f); } }
		public static Vector3 left { get { return new Vector3(-1f, 0f, 0f); } }
		public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }
		public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }
		public static Vector3 back { get { return new Vector3(0f, 0f, -1f); } }

		public Vector3 normalized { get { return Normalize(this); } }
		public float magnitude { get { return Mathf.Sqrt(x * x + y * y + z * z); } }
		public float sqrMagnitude { get { return x * x + y * y + z * z; } }

		public void Set(float _x, float _y, float _z)
		{
			x = _x;
			y = _y;
			z = _z;
		}

		public void Normalize()
		{
			float mag = Magnitude(this);
			if (mag > kEpsilon)
			{
				this = this / mag;
			}
			else
			{
				this = zero;
			}
		}

		public void Scale(Vector3 _scale)
		{
			x *= _scale.x;
			y *= _scale.y;
			z *= _scale.z;
		}

		public static Vector3 Normalize(Vector3 _value)
		{
			float mag = Magnitude(_value);
			if (mag > kEpsilon)
			{
				return _value / mag;
			}
			return zero;
		}

		public static float Magnitude(Vector3 _a) { return Mathf.Sqrt(_a.x * _a.x + _a.y * _a.y + _a.z * _a.z); }
		public static float SqrMagnitude(Vector3 _a) { return _a.x * _a.x + _a.y * _a.y + _a.z * _a.z; }

		public static float Dot(Vector3 _lhs, Vector3 _rhs) { return _lhs.x * _rhs.x + _lhs.y * _rhs.y + _lhs.z * _rhs.z; }

		public static Vector3 Cross(Vector3 _lhs, Vector3 _rhs)
		{
			return new Vector3(_lhs.y * _rhs.z - _lhs.z * _rhs.y, _lhs.z * _rhs.x - _lhs.x * _rhs.z, _lhs.x * _rhs.y - _lhs.y * _rhs.x);
		}

		public static Vector3 Scale(Vector3 _a, Vector3 _b) { return new Vector3(_a.x * _b.x, _a.y * _b.y, _a.z * _b.z); }

		public static float Distance(Vector3 _a, Vector3 _b)
		{
			Vector3 v = new Vector3(_a.x - _b.x, _a.y - _b.y, _a.z - _b.z);
			return Mathf.Sqrt(v.x * v.x + v.y * v.y + v.z * v.z);
		}

		/// <summary>Unity 5.4 form: the angle between the normalized vectors, so a zero vector gives 90.</summary>
		public static float Angle(Vector3 _from, Vector3 _to)
		{
			return Mathf.Acos(Mathf.Clamp(Dot(_from.normalized, _to.normalized), -1f, 1f)) * Mathf.Rad2Deg;
		}

		public static Vector3 Lerp(Vector3 _a, Vector3 _b, float _t)
		{
			_t = Mathf.Clamp01(_t);
			return new Vector3(_a.x + (_b.x - _a.x) * _t, _a.y + (_b.y - _a.y) * _t, _a.z + (_b.z - _a.z) * _t);
		}

		public static Vector3 LerpUnclamped(Vector3 _a, Vector3 _b, float _t)
		{
			return new Vector3(_a.x + (_b.x - _a.x) * _t, _a.y + (_b.y - _a.y) * _t, _a.z + (_b.z - _a.z) * _t);
		}

		public static Vector3 MoveTowards(Vector3 _current, Vector3 _target, float _maxDistanceDelta)
		{
			Vector3 toVector = _target - _current;
			float dist = toVector.magnitude;
			if (dist <= _maxDistanceDelta || dist == 0f)
			{
				return _target;
			}
			return _current + toVector / dist * _maxDistanceDelta;
		}

		public static Vector3 ClampMagnitude(Vector3 _vector, float _maxLength)
		{
			if (_vector.sqrMagnitude > _maxLength * _maxLength)
			{
				return _vector.normalized * _maxLength;
			}
			return _vector;
		}

		public static Vector3 Project(Vector3 _vector, Vector3 _onNormal)
		{
			float sqrMag = Dot(_onNormal, _onNormal);
			if (sqrMag < Mathf.Epsilon)
			{
				return zero;
			}
			return _onNormal * Dot(_vector, _onNormal) / sqrMag;
		}

		public static Vector3 ProjectOnPlane(Vector3 _vector, Vector3 _planeNormal)
		{
			return _vector - Project(_vector, _planeNormal);
		}

		public static Vector3 Reflect(Vector3 _inDirection, Vector3 _inNormal)
		{
			return -2f * Dot(_inNormal, _inDirection) * _inNormal + _inDirection;
		}

		public static Vector3 Min(Vector3 _lhs, Vector3 _rhs)
		{
			return new Vector3(Mathf.Min(_lhs.x, _rhs.x), Mathf.Min(_lhs.y, _rhs.y), Mathf.Min(_lhs.z, _rhs.z));
		}

		public static Vector3 Max(Vector3 _lhs, Vector3 _rhs)
		{
			return new Vector3(Mathf.Max(_lhs.x, _rhs.x), Mathf.Max(_lhs.y, _rhs.y), Mathf.Max(_lhs.z, _rhs.z));
		}

		public static Vector3 operator +(Vector3 _a, Vector3 _b) { return new Vector3(_a.x + _b.x, _a.y + _b.y, _a.z + _b.z); }
		public static Vector3 operator -(Vector3 _a, Vector3 _b) { return new Vector3(_a.x - _b.x, _a.y - _b.y, _a.z - _b.z); }
		public static Vector3 operator -(Vector3 _a) { return new Vector3(-_a.x, -_a.y, -_a.z); }
		public static Vector3 operator *(Vector3 _a, float _d) { return new Vector3(_a.x * _d, _a.y * _d, _a.z * _d); }
		public static Vector3 operator *(float _d, Vector3 _a) { return new Vector3(_a.x * _d, _a.y * _d, _a.z * _d); }
		public static Vector3 operator /(Vector3 _a, float _d) { return new Vector3(_a.x / _d, _a.y / _d, _a.z / _d); }

		public static bool operator ==(Vector3 _lhs, Vector3 _rhs) { return SqrMagnitude(_lhs - _rhs) < 9.99999944E-11f; }
		public static bool operator !=(Vector3 _lhs, Vector3 _rhs) { return !(_lhs == _rhs); }

		public override bool Equals(object _other)
		{
			if (!(_other is Vector3))
			{
				return false;
			}
			Vector3 v = (Vector3)_other;
			return x.Equals(v.x) && y.Equals(v.y) && z.Equals(v.z);
		}

		public override int GetHashCode()
		{
			return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2);
		}

		public override string ToString()
		{
			return "(" + FloatFormat.Fixed(x, 1) + ", " + FloatFormat.Fixed(y, 1) + ", " + FloatFormat.Fixed(z, 1) + ")";
		}
	}
}
