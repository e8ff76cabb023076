// Stand-in for UnityEngine.Vector2: Unity's 2D vector with its formulas (approximate ==, Vector3 conversions).
using System;

namespace UnityEngine
{
	/// <summary>
	/// Unlike Unity's Vector2, this stub has no component-wise * or / between two vectors, and no
	/// SignedAngle, Perpendicular or SmoothDamp.
	/// </summary>
	public struct Vector2
	{
		public const float kEpsilon = 1E-05f;

		public float x;
		public float y;

		public Vector2(float _x, float _y)
		{
			x = _x;
			y = _y;
		}

		public float this[int _index]
		{
			get
			{
				switch (_index)
				{
					case 0: return x;
					case 1: return y;
					default: throw new IndexOutOfRangeException("Invalid Vector2 index!");
				}
			}
			set
			{
				switch (_index)
				{
					case 0: x = value; break;
					case 1: y = value; break;
					default: throw new IndexOutOfRangeException("Invalid Vector2 index!");
				}
			}
		}

		public static Vector2 zero { get { return new Vector2(0f, 0f); } }
		public static Vector2 one { get { return new Vector2(1f, 1f); } }
		public static Vector2 up { get { return new Vector2(0f, 1f); } }
		public static Vector2 down { get { return new Vector2(0f, -1f); } }
		public static Vector2 left { get { return new Vector2(-1f, 0f); } }
		public static Vector2 right { get { return new Vector2(1f, 0f); } }

		public Vector2 normalized
		{
			get
			{
				Vector2 v = new Vector2(x, y);
				v.Normalize();
				return v;
			}
		}

		public float magnitude { get { return Mathf.Sqrt(x * x + y * y); } }
		public float sqrMagnitude { get { return x * x + y * y; } }

		public void Set(float _x, float _y)
		{
			x = _x;
			y = _y;
		}

		public void Normalize()
		{
			float mag = magnitude;
			if (mag > kEpsilon)
			{
				this = this / mag;
			}
			else
			{
				this = zero;
			}
		}

		public void Scale(Vector2 _scale)
		{
			x *= _scale.x;
			y *= _scale.y;
		}

		public static Vector2 Scale(Vector2 _a, Vector2 _b) { return new Vector2(_a.x * _b.x, _a.y * _b.y); }
		public static float Dot(Vector2 _lhs, Vector2 _rhs) { return _lhs.x * _rhs.x + _lhs.y * _rhs.y; }
		public static float Distance(Vector2 _a, Vector2 _b) { return (_a - _b).magnitude; }
		public static float SqrMagnitude(Vector2 _a) { return _a.x * _a.x + _a.y * _a.y; }

		/// <summary>Unity 5.4 form: the angle between the normalized vectors.</summary>
		public static float Angle(Vector2 _from, Vector2 _to)
		{
			// A zero vector normalizes to zero here, so the dot is 0 and Angle(zero, right) gives
			// 90, whereas later Unity versions return 0 when either vector's length is near zero.
			return Mathf.Acos(Mathf.Clamp(Dot(_from.normalized, _to.normalized), -1f, 1f)) * Mathf.Rad2Deg;
		}

		public static Vector2 Lerp(Vector2 _a, Vector2 _b, float _t)
		{
			_t = Mathf.Clamp01(_t);
			return new Vector2(_a.x + (_b.x - _a.x) * _t, _a.y + (_b.y - _a.y) * _t);
		}

		public static Vector2 LerpUnclamped(Vector2 _a, Vector2 _b, float _t)
		{
			return new Vector2(_a.x + (_b.x - _a.x) * _t, _a.y + (_b.y - _a.y) * _t);
		}

		public static Vector2 MoveTowards(Vector2 _current, Vector2 _target, float _maxDistanceDelta)
		{
			Vector2 toVector = _target - _current;
			float dist = toVector.magnitude;
			if (dist <= _maxDistanceDelta || dist == 0f)
			{
				return _target;
			}
			return _current + toVector / dist * _maxDistanceDelta;
		}

		public static Vector2 ClampMagnitude(Vector2 _vector, float _maxLength)
		{
			if (_vector.sqrMagnitude > _maxLength * _maxLength)
			{
				return _vector.normalized * _maxLength;
			}
			return _vector;
		}

		public static Vector2 Reflect(Vector2 _inDirection, Vector2 _inNormal)
		{
			return -2f * Dot(_inNormal, _inDirection) * _inNormal + _inDirection;
		}

		public static Vector2 Min(Vector2 _lhs, Vector2 _rhs) { return new Vector2(Mathf.Min(_lhs.x, _rhs.x), Mathf.Min(_lhs.y, _rhs.y)); }
		public static Vector2 Max(Vector2 _lhs, Vector2 _rhs) { return new Vector2(Mathf.Max(_lhs.x, _rhs.x), Mathf.Max(_lhs.y, _rhs.y)); }

		public static Vector2 operator +(Vector2 _a, Vector2 _b) { return new Vector2(_a.x + _b.x, _a.y + _b.y); }
		public static Vector2 operator -(Vector2 _a, Vector2 _b) { return new Vector2(_a.x - _b.x, _a.y - _b.y); }
		public static Vector2 operator -(Vector2 _a) { return new Vector2(-_a.x, -_a.y); }
		public static Vector2 operator *(Vector2 _a, float _d) { return new Vector2(_a.x * _d, _a.y * _d); }
		public static Vector2 operator *(float _d, Vector2 _a) { return new Vector2(_a.x * _d, _a.y * _d); }
		public static Vector2 operator /(Vector2 _a, float _d) { return new Vector2(_a.x / _d, _a.y / _d); }

		public static bool operator ==(Vector2 _lhs, Vector2 _rhs) { return (_lhs - _rhs).sqrMagnitude < 9.99999944E-11f; }
		public static bool operator !=(Vector2 _lhs, Vector2 _rhs) { return !(_lhs == _rhs); }

		public static implicit operator Vector2(Vector3 _v) { return new Vector2(_v.x, _v.y); }
		public static implicit operator Vector3(Vector2 _v) { return new Vector3(_v.x, _v.y, 0f); }

		public override bool Equals(object _other)
		{
			if (!(_other is Vector2))
			{
				return false;
			}
			Vector2 v = (Vector2)_other;
			return x.Equals(v.x) && y.Equals(v.y);
		}

		public override int GetHashCode()
		{
			return x.GetHashCode() ^ (y.GetHashCode() << 2);
		}

		public override string ToString()
		{
			return "(" + FloatFormat.Fixed(x, 1) + ", " + FloatFormat.Fixed(y, 1) + ")";
		}
	}
}
