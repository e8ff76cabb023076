// Stand-in for UnityEngine.Quaternion: Unity's rotation maths (ZXY Euler degrees, left-handed LookRotation, Dot-based ==).
using System;

namespace UnityEngine
{
	/// <summary>
	/// Unlike Unity's Quaternion, this stub has no normalized, Normalize, SetFromToRotation or
	/// SetLookRotation members.
	/// </summary>
	public struct Quaternion
	{
		public const float kEpsilon = 1E-06f;

		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float _x, float _y, float _z, float _w)
		{
			x = _x;
			y = _y;
			z = _z;
			w = _w;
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
					case 3: return w;
					default: throw new IndexOutOfRangeException("Invalid Quaternion index!");
				}
			}
			set
			{
				switch (_index)
				{
					case 0: x = value; break;
					case 1: y = value; break;
					case 2: z = value; break;
					case 3: w = value; break;
					default: throw new IndexOutOfRangeException("Invalid Quaternion index!");
				}
			}
		}

		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

		/// <summary>Degrees, each in [0,360) (Unity lets values down to -0.0057 through), from the ZXY decomposition.</summary>
		public Vector3 eulerAngles
		{
			get { return MakePositive(ToEulerRad(this) * Mathf.Rad2Deg); }
			set { this = Euler(value); }
		}

		public void Set(float _x, float _y, float _z, float _w)
		{
			x = _x;
			y = _y;
			z = _z;
			w = _w;
		}

		public void ToAngleAxis(out float _angle, out Vector3 _axis)
		{
			Quaternion q = NormalizeSafe(this);
			_angle = 2f * MathF.Acos(Mathf.Clamp(q.w, -1f, 1f));
			if (MathF.Abs(_angle) < kEpsilon)
			{
				_axis = Vector3.right;
			}
			else
			{
				float div = 1f / MathF.Sqrt(1f - q.w * q.w);
				_axis = new Vector3(q.x * div, q.y * div, q.z * div);
			}
			_angle *= Mathf.Rad2Deg;
		}

		public static float Dot(Quaternion _a, Quaternion _b)
		{
			return _a.x * _b.x + _a.y * _b.y + _a.z * _b.z + _a.w * _b.w;
		}

		/// <summary>Unity 5.4 form: the angle in degrees between two rotations.</summary>
		public static float Angle(Quaternion _a, Quaternion _b)
		{
			float dot = Dot(_a, _b);
			// Later Unity versions return exactly 0 once the clamped dot passes 0.999999, but this
			// stub always takes the arccosine, so for example a dot of 0.9999995 gives about 0.11
			// degrees here instead of 0.
			return Mathf.Acos(Mathf.Min(Mathf.Abs(dot), 1f)) * 2f * Mathf.Rad2Deg;
		}

		/// <summary>As Unity's native Inverse: the conjugate (no division by the norm).</summary>
		public static Quaternion Inverse(Quaternion _rotation)
		{
			return new Quaternion(-_rotation.x, -_rotation.y, -_rotation.z, _rotation.w);
		}

		public static Quaternion Euler(float _x, float _y, float _z)
		{
			return FromEulerRad(new Vector3(_x, _y, _z) * Mathf.Deg2Rad);
		}

		public static Quaternion Euler(Vector3 _euler)
		{
			return FromEulerRad(_euler * Mathf.Deg2Rad);
		}

		public static Quaternion AngleAxis(float _angle, Vector3 _axis)
		{
			float mag = _axis.magnitude;
			if (mag > 1E-06f)
			{
				float halfAngle = _angle * Mathf.Deg2Rad * 0.5f;
				float s = MathF.Sin(halfAngle) / mag;
				return new Quaternion(s * _axis.x, s * _axis.y, s * _axis.z, MathF.Cos(halfAngle));
			}
			return identity;
		}

		public static Quaternion LookRotation(Vector3 _forward)
		{
			return LookRotation(_forward, Vector3.up);
		}

		/// <summary>
		/// +Z looks along _forward, +Y as near _upwards as it can. When _upwards is parallel to _forward, Unity falls
		/// back to FromToRotation(forward axis, _forward); a zero _forward gives identity ("Look rotation viewing vector is zero").
		/// </summary>
		public static Quaternion LookRotation(Vector3 _forward, Vector3 _upwards)
		{
			float mag = _forward.magnitude;
			if (mag < Vector3.kEpsilon)
			{
				Debug.Log("Look rotation viewing vector is zero");
				return identity;
			}
			Vector3 zAxis = _forward / mag;
			Vector3 xAxis = Vector3.Cross(_upwards, zAxis);
			float xMag = xAxis.magnitude;
			if (xMag >= Vector3.kEpsilon)
			{
				xAxis /= xMag;
				Vector3 yAxis = Vector3.Cross(zAxis, xAxis);
				if (Mathf.Approximately(yAxis.sqrMagnitude, 1f))
				{
					float[] m = new float[]
					{
						xAxis.x, yAxis.x, zAxis.x,
						xAxis.y, yAxis.y, zAxis.y,
						xAxis.z, yAxis.z, zAxis.z,
					};
					return MatrixToQuaternion(m);
				}
			}
			return MatrixToQuaternion(FromToMatrix(Vector3.forward, zAxis));
		}

		public static Quaternion FromToRotation(Vector3 _fromDirection, Vector3 _toDirection)
		{
			float fromMag = _fromDirection.magnitude;
			float toMag = _toDirection.magnitude;
			if (fromMag < Vector3.kEpsilon || toMag < Vector3.kEpsilon)
			{
				return identity;
			}
			return MatrixToQuaternion(FromToMatrix(_fromDirection / fromMag, _toDirection / toMag));
		}

		public static Quaternion Slerp(Quaternion _a, Quaternion _b, float _t)
		{
			return SlerpUnclamped(_a, _b, Mathf.Clamp01(_t));
		}

		public static Quaternion SlerpUnclamped(Quaternion _a, Quaternion _b, float _t)
		{
			float dot = Dot(_a, _b);
			Quaternion tmp = _b;
			if (dot < 0f)
			{
				dot = -dot;
				tmp = new Quaternion(-_b.x, -_b.y, -_b.z, -_b.w);
			}
			if (dot < 0.95f)
			{
				float angle = MathF.Acos(dot);
				float sinadiv = 1f / MathF.Sin(angle);
				float sinat = MathF.Sin(angle * _t);
				float sinaomt = MathF.Sin(angle * (1f - _t));
				return new Quaternion(
					(_a.x * sinaomt + tmp.x * sinat) * sinadiv,
					(_a.y * sinaomt + tmp.y * sinat) * sinadiv,
					(_a.z * sinaomt + tmp.z * sinat) * sinadiv,
					(_a.w * sinaomt + tmp.w * sinat) * sinadiv);
			}
			return LerpUnclamped(_a, tmp, _t);
		}

		public static Quaternion Lerp(Quaternion _a, Quaternion _b, float _t)
		{
			return LerpUnclamped(_a, _b, Mathf.Clamp01(_t));
		}

		/// <summary>Component lerp towards the nearer of _b and -_b, then normalized (as Unity's native Lerp).</summary>
		public static Quaternion LerpUnclamped(Quaternion _a, Quaternion _b, float _t)
		{
			Quaternion q;
			if (Dot(_a, _b) < 0f)
			{
				q = new Quaternion(_a.x + _t * (-_b.x - _a.x), _a.y + _t * (-_b.y - _a.y), _a.z + _t * (-_b.z - _a.z), _a.w + _t * (-_b.w - _a.w));
			}
			else
			{
				q = new Quaternion(_a.x + _t * (_b.x - _a.x), _a.y + _t * (_b.y - _a.y), _a.z + _t * (_b.z - _a.z), _a.w + _t * (_b.w - _a.w));
			}
			float mag = MathF.Sqrt(Dot(q, q));
			return new Quaternion(q.x / mag, q.y / mag, q.z / mag, q.w / mag);
		}

		public static Quaternion RotateTowards(Quaternion _from, Quaternion _to, float _maxDegreesDelta)
		{
			float angle = Angle(_from, _to);
			if (angle == 0f)
			{
				return _to;
			}
			return SlerpUnclamped(_from, _to, Mathf.Min(1f, _maxDegreesDelta / angle));
		}

		public static Quaternion operator *(Quaternion _lhs, Quaternion _rhs)
		{
			return new Quaternion(
				_lhs.w * _rhs.x + _lhs.x * _rhs.w + _lhs.y * _rhs.z - _lhs.z * _rhs.y,
				_lhs.w * _rhs.y + _lhs.y * _rhs.w + _lhs.z * _rhs.x - _lhs.x * _rhs.z,
				_lhs.w * _rhs.z + _lhs.z * _rhs.w + _lhs.x * _rhs.y - _lhs.y * _rhs.x,
				_lhs.w * _rhs.w - _lhs.x * _rhs.x - _lhs.y * _rhs.y - _lhs.z * _rhs.z);
		}

		public static Vector3 operator *(Quaternion _rotation, Vector3 _point)
		{
			float x = _rotation.x * 2f;
			float y = _rotation.y * 2f;
			float z = _rotation.z * 2f;
			float xx = _rotation.x * x;
			float yy = _rotation.y * y;
			float zz = _rotation.z * z;
			float xy = _rotation.x * y;
			float xz = _rotation.x * z;
			float yz = _rotation.y * z;
			float wx = _rotation.w * x;
			float wy = _rotation.w * y;
			float wz = _rotation.w * z;
			Vector3 res;
			res.x = (1f - (yy + zz)) * _point.x + (xy - wz) * _point.y + (xz + wy) * _point.z;
			res.y = (xy + wz) * _point.x + (1f - (xx + zz)) * _point.y + (yz - wx) * _point.z;
			res.z = (xz - wy) * _point.x + (yz + wx) * _point.y + (1f - (xx + yy)) * _point.z;
			return res;
		}

		public static bool operator ==(Quaternion _lhs, Quaternion _rhs) { return Dot(_lhs, _rhs) > 0.999999f; }
		public static bool operator !=(Quaternion _lhs, Quaternion _rhs) { return !(_lhs == _rhs); }

		public override bool Equals(object _other)
		{
			if (!(_other is Quaternion))
			{
				return false;
			}
			Quaternion q = (Quaternion)_other;
			return x.Equals(q.x) && y.Equals(q.y) && z.Equals(q.z) && w.Equals(q.w);
		}

		public override int GetHashCode()
		{
			return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1);
		}

		public override string ToString()
		{
			return "(" + FloatFormat.Fixed(x, 1) + ", " + FloatFormat.Fixed(y, 1) + ", " + FloatFormat.Fixed(z, 1) + ", " + FloatFormat.Fixed(w, 1) + ")";
		}

		// Rotation about Z, then X, then Y (Unity's order), from radians.
		private static Quaternion FromEulerRad(Vector3 _euler)
		{
			float hx = _euler.x * 0.5f;
			float hy = _euler.y * 0.5f;
			float hz = _euler.z * 0.5f;
			float sx = MathF.Sin(hx), cx = MathF.Cos(hx);
			float sy = MathF.Sin(hy), cy = MathF.Cos(hy);
			float sz = MathF.Sin(hz), cz = MathF.Cos(hz);
			return new Quaternion(
				cy * sx * cz + sy * cx * sz,
				sy * cx * cz - cy * sx * sz,
				cy * cx * sz - sy * sx * cz,
				cy * cx * cz + sy * sx * sz);
		}

		// Unity's MatrixToEuler (YXZ decomposition of the rotation matrix), in radians.
		private static Vector3 ToEulerRad(Quaternion _q)
		{
			float x2 = _q.x * 2f, y2 = _q.y * 2f, z2 = _q.z * 2f;
			float xx = _q.x * x2, yy = _q.y * y2, zz = _q.z * z2;
			float xy = _q.x * y2, xz = _q.x * z2, yz = _q.y * z2;
			float wx = _q.w * x2, wy = _q.w * y2, wz = _q.w * z2;
			float m00 = 1f - (yy + zz), m01 = xy - wz, m02 = xz + wy;
			float m10 = xy + wz, m11 = 1f - (xx + zz), m12 = yz - wx;
			float m22 = 1f - (xx + yy);
			Vector3 v;
			if (m12 < 0.999f)
			{
				if (m12 > -0.999f)
				{
					v.x = MathF.Asin(-m12);
					v.y = MathF.Atan2(m02, m22);
					v.z = MathF.Atan2(m10, m11);
				}
				else
				{
					v.x = Mathf.PI * 0.5f;
					v.y = MathF.Atan2(m01, m00);
					v.z = 0f;
				}
			}
			else
			{
				v.x = -Mathf.PI * 0.5f;
				v.y = MathF.Atan2(-m01, m00);
				v.z = 0f;
			}
			return v;
		}

		private static Vector3 MakePositive(Vector3 _euler)
		{
			const float negativeFlip = -0.005729578f;
			const float positiveFlip = 360f + negativeFlip;
			for (int i = 0; i < 3; i++)
			{
				if (_euler[i] < negativeFlip)
				{
					_euler[i] += 360f;
				}
				else if (_euler[i] > positiveFlip)
				{
					_euler[i] -= 360f;
				}
			}
			return _euler;
		}

		internal static Quaternion NormalizeSafe(Quaternion _q)
		{
			float mag = MathF.Sqrt(Dot(_q, _q));
			if (mag < kEpsilon)
			{
				return identity;
			}
			return new Quaternion(_q.x / mag, _q.y / mag, _q.z / mag, _q.w / mag);
		}

		// 3x3 rotation matrix, row-major (m[row * 3 + column]), to a normalized quaternion (Shoemake, as Unity).
		internal static Quaternion MatrixToQuaternion(float[] _m)
		{
			float[] q = new float[3];
			float w;
			float trace = _m[0] + _m[4] + _m[8];
			if (trace > 0f)
			{
				float root = MathF.Sqrt(trace + 1f);
				w = 0.5f * root;
				root = 0.5f / root;
				q[0] = (_m[7] - _m[5]) * root;
				q[1] = (_m[2] - _m[6]) * root;
				q[2] = (_m[3] - _m[1]) * root;
			}
			else
			{
				int i = 0;
				if (_m[4] > _m[0])
				{
					i = 1;
				}
				if (_m[8] > _m[i * 4])
				{
					i = 2;
				}
				int j = (i + 1) % 3;
				int k = (j + 1) % 3;
				float root = MathF.Sqrt(_m[i * 4] - _m[j * 4] - _m[k * 4] + 1f);
				q[i] = 0.5f * root;
				root = 0.5f / root;
				w = (_m[k * 3 + j] - _m[j * 3 + k]) * root;
				q[j] = (_m[j * 3 + i] + _m[i * 3 + j]) * root;
				q[k] = (_m[k * 3 + i] + _m[i * 3 + k]) * root;
			}
			Quaternion res = new Quaternion(q[0], q[1], q[2], w);
			float mag = MathF.Sqrt(Dot(res, res));
			return new Quaternion(res.x / mag, res.y / mag, res.z / mag, res.w / mag);
		}

		// Möller-Hughes rotation matrix taking unit vector _from to unit vector _to (Unity's SetFromToRotation).
		private static float[] FromToMatrix(Vector3 _from, Vector3 _to)
		{
			const float epsilon = 0.000001f;
			float[] m = new float[9];
			Vector3 v = Vector3.Cross(_from, _to);
			float e = Vector3.Dot(_from, _to);
			if (e > 1f - epsilon)
			{
				m[0] = 1f;
				m[4] = 1f;
				m[8] = 1f;
			}
			else if (e < -1f + epsilon)
			{
				Vector3 left = new Vector3(0f, _from.z, -_from.y);
				if (Vector3.Dot(left, left) < epsilon)
				{
					left = new Vector3(-_from.z, 0f, _from.x);
				}
				left *= 1f / MathF.Sqrt(Vector3.Dot(left, left));
				Vector3 up = Vector3.Cross(left, _from);
				float fxx = -_from.x * _from.x, fyy = -_from.y * _from.y, fzz = -_from.z * _from.z;
				float fxy = -_from.x * _from.y, fxz = -_from.x * _from.z, fyz = -_from.y * _from.z;
				float uxx = up.x * up.x, uyy = up.y * up.y, uzz = up.z * up.z;
				float uxy = up.x * up.y, uxz = up.x * up.z, uyz = up.y * up.z;
				float lxx = -left.x * left.x, lyy = -left.y * left.y, lzz = -left.z * left.z;
				float lxy = -left.x * left.y, lxz = -left.x * left.z, lyz = -left.y * left.z;
				m[0] = fxx + uxx + lxx;
				m[1] = fxy + uxy + lxy;
				m[2] = fxz + uxz + lxz;
				m[3] = m[1];
				m[4] = fyy + uyy + lyy;
				m[5] = fyz + uyz + lyz;
				m[6] = m[2];
				m[7] = m[5];
				m[8] = fzz + uzz + lzz;
			}
			else
			{
				float h = (1f - e) / Vector3.Dot(v, v);
				float hvx = h * v.x;
				float hvz = h * v.z;
				float hvxy = hvx * v.y;
				float hvxz = hvx * v.z;
				float hvyz = hvz * v.y;
				m[0] = e + hvx * v.x;
				m[1] = hvxy - v.z;
				m[2] = hvxz + v.y;
				m[3] = hvxy + v.z;
				m[4] = e + h * v.y * v.y;
				m[5] = hvyz - v.x;
				m[6] = hvxz - v.y;
				m[7] = hvyz + v.x;
				m[8] = e + hvz * v.z;
			}
			return m;
		}
	}
}
