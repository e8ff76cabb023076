// Stand-in for UnityEngine.Matrix4x4: Unity's column-vector 4x4 matrix (mRC = row R, column C), TRS, inverse, transforms.
using System;

namespace UnityEngine
{
	public struct Matrix4x4
	{
		public float m00, m10, m20, m30;
		public float m01, m11, m21, m31;
		public float m02, m12, m22, m32;
		public float m03, m13, m23, m33;

		/// <summary>Element by column-major index (row + column * 4), as Unity.</summary>
		public float this[int _index]
		{
			get
			{
				switch (_index)
				{
					case 0: return m00;
					case 1: return m10;
					case 2: return m20;
					case 3: return m30;
					case 4: return m01;
					case 5: return m11;
					case 6: return m21;
					case 7: return m31;
					case 8: return m02;
					case 9: return m12;
					case 10: return m22;
					case 11: return m32;
					case 12: return m03;
					case 13: return m13;
					case 14: return m23;
					case 15: return m33;
					default: throw new IndexOutOfRangeException("Invalid matrix index!");
				}
			}
			set
			{
				switch (_index)
				{
					case 0: m00 = value; break;
					case 1: m10 = value; break;
					case 2: m20 = value; break;
					case 3: m30 = value; break;
					case 4: m01 = value; break;
					case 5: m11 = value; break;
					case 6: m21 = value; break;
					case 7: m31 = value; break;
					case 8: m02 = value; break;
					case 9: m12 = value; break;
					case 10: m22 = value; break;
					case 11: m32 = value; break;
					case 12: m03 = value; break;
					case 13: m13 = value; break;
					case 14: m23 = value; break;
					case 15: m33 = value; break;
					default: throw new IndexOutOfRangeException("Invalid matrix index!");
				}
			}
		}

		public float this[int _row, int _column]
		{
			get { return this[_row + _column * 4]; }
			set { this[_row + _column * 4] = value; }
		}

		public static Matrix4x4 zero { get { return new Matrix4x4(); } }

		public static Matrix4x4 identity
		{
			get
			{
				Matrix4x4 m = new Matrix4x4();
				m.m00 = 1f;
				m.m11 = 1f;
				m.m22 = 1f;
				m.m33 = 1f;
				return m;
			}
		}

		public Matrix4x4 transpose
		{
			get
			{
				Matrix4x4 t = new Matrix4x4();
				for (int r = 0; r < 4; r++)
				{
					for (int c = 0; c < 4; c++)
					{
						t[r, c] = this[c, r];
					}
				}
				return t;
			}
		}

		/// <summary>The inverse (cofactors over the determinant); a singular matrix gives the zero matrix.</summary>
		public Matrix4x4 inverse { get { return Inverse(this); } }

		public static Matrix4x4 Inverse(Matrix4x4 _m)
		{
			float[] a = new float[16];
			for (int i = 0; i < 16; i++)
			{
				a[i] = _m[i];
			}
			float[] inv = new float[16];
			inv[0] = a[5] * a[10] * a[15] - a[5] * a[11] * a[14] - a[9] * a[6] * a[15] + a[9] * a[7] * a[14] + a[13] * a[6] * a[11] - a[13] * a[7] * a[10];
			inv[4] = -a[4] * a[10] * a[15] + a[4] * a[11] * a[14] + a[8] * a[6] * a[15] - a[8] * a[7] * a[14] - a[12] * a[6] * a[11] + a[12] * a[7] * a[10];
			inv[8] = a[4] * a[9] * a[15] - a[4] * a[11] * a[13] - a[8] * a[5] * a[15] + a[8] * a[7] * a[13] + a[12] * a[5] * a[11] - a[12] * a[7] * a[9];
			inv[12] = -a[4] * a[9] * a[14] + a[4] * a[10] * a[13] + a[8] * a[5] * a[14] - a[8] * a[6] * a[13] - a[12] * a[5] * a[10] + a[12] * a[6] * a[9];
			inv[1] = -a[1] * a[10] * a[15] + a[1] * a[11] * a[14] + a[9] * a[2] * a[15] - a[9] * a[3] * a[14] - a[13] * a[2] * a[11] + a[13] * a[3] * a[10];
			inv[5] = a[0] * a[10] * a[15] - a[0] * a[11] * a[14] - a[8] * a[2] * a[15] + a[8] * a[3] * a[14] + a[12] * a[2] * a[11] - a[12] * a[3] * a[10];
			inv[9] = -a[0] * a[9] * a[15] + a[0] * a[11] * a[13] + a[8] * a[1] * a[15] - a[8] * a[3] * a[13] - a[12] * a[1] * a[11] + a[12] * a[3] * a[9];
			inv[13] = a[0] * a[9] * a[14] - a[0] * a[10] * a[13] - a[8] * a[1] * a[14] + a[8] * a[2] * a[13] + a[12] * a[1] * a[10] - a[12] * a[2] * a[9];
			inv[2] = a[1] * a[6] * a[15] - a[1] * a[7] * a[14] - a[5] * a[2] * a[15] + a[5] * a[3] * a[14] + a[13] * a[2] * a[7] - a[13] * a[3] * a[6];
			inv[6] = -a[0] * a[6] * a[15] + a[0] * a[7] * a[14] + a[4] * a[2] * a[15] - a[4] * a[3] * a[14] - a[12] * a[2] * a[7] + a[12] * a[3] * a[6];
			inv[10] = a[0] * a[5] * a[15] - a[0] * a[7] * a[13] - a[4] * a[1] * a[15] + a[4] * a[3] * a[13] + a[12] * a[1] * a[7] - a[12] * a[3] * a[5];
			inv[14] = -a[0] * a[5] * a[14] + a[0] * a[6] * a[13] + a[4] * a[1] * a[14] - a[4] * a[2] * a[13] - a[12] * a[1] * a[6] + a[12] * a[2] * a[5];
			inv[3] = -a[1] * a[6] * a[11] + a[1] * a[7] * a[10] + a[5] * a[2] * a[11] - a[5] * a[3] * a[10] - a[9] * a[2] * a[7] + a[9] * a[3] * a[6];
			inv[7] = a[0] * a[6] * a[11] - a[0] * a[7] * a[10] - a[4] * a[2] * a[11] + a[4] * a[3] * a[10] + a[8] * a[2] * a[7] - a[8] * a[3] * a[6];
			inv[11] = -a[0] * a[5] * a[11] + a[0] * a[7] * a[9] + a[4] * a[1] * a[11] - a[4] * a[3] * a[9] - a[8] * a[1] * a[7] + a[8] * a[3] * a[5];
			inv[15] = a[0] * a[5] * a[10] - a[0] * a[6] * a[9] - a[4] * a[1] * a[10] + a[4] * a[2] * a[9] + a[8] * a[1] * a[6] - a[8] * a[2] * a[5];
			float det = a[0] * inv[0] + a[1] * inv[4] + a[2] * inv[8] + a[3] * inv[12];
			Matrix4x4 res = new Matrix4x4();
			if (det == 0f || float.IsNaN(det) || float.IsInfinity(det))
			{
				return res;
			}
			float invDet = 1f / det;
			for (int i = 0; i < 16; i++)
			{
				res[i] = inv[i] * invDet;
			}
			return res;
		}

		public static Matrix4x4 TRS(Vector3 _pos, Quaternion _q, Vector3 _s)
		{
			float x = _q.x * 2f, y = _q.y * 2f, z = _q.z * 2f;
			float xx = _q.x * x, yy = _q.y * y, zz = _q.z * z;
			float xy = _q.x * y, xz = _q.x * z, yz = _q.y * z;
			float wx = _q.w * x, wy = _q.w * y, wz = _q.w * z;
			Matrix4x4 m;
			m.m00 = (1f - (yy + zz)) * _s.x;
			m.m10 = (xy + wz) * _s.x;
			m.m20 = (xz - wy) * _s.x;
			m.m30 = 0f;
			m.m01 = (xy - wz) * _s.y;
			m.m11 = (1f - (xx + zz)) * _s.y;
			m.m21 = (yz + wx) * _s.y;
			m.m31 = 0f;
			m.m02 = (xz + wy) * _s.z;
			m.m12 = (yz - wx) * _s.z;
			m.m22 = (1f - (xx + yy)) * _s.z;
			m.m32 = 0f;
			m.m03 = _pos.x;
			m.m13 = _pos.y;
			m.m23 = _pos.z;
			m.m33 = 1f;
			return m;
		}

		public Vector4 GetColumn(int _index)
		{
			return new Vector4(this[0, _index], this[1, _index], this[2, _index], this[3, _index]);
		}

		public void SetColumn(int _index, Vector4 _column)
		{
			this[0, _index] = _column.x;
			this[1, _index] = _column.y;
			this[2, _index] = _column.z;
			this[3, _index] = _column.w;
		}

		/// <summary>Transforms a point with the full matrix, perspective divide included.</summary>
		public Vector3 MultiplyPoint(Vector3 _point)
		{
			Vector3 res;
			res.x = m00 * _point.x + m01 * _point.y + m02 * _point.z + m03;
			res.y = m10 * _point.x + m11 * _point.y + m12 * _point.z + m13;
			res.z = m20 * _point.x + m21 * _point.y + m22 * _point.z + m23;
			float w = m30 * _point.x + m31 * _point.y + m32 * _point.z + m33;
			w = 1f / w;
			res.x *= w;
			res.y *= w;
			res.z *= w;
			return res;
		}

		public Vector3 MultiplyPoint3x4(Vector3 _point)
		{
			Vector3 res;
			res.x = m00 * _point.x + m01 * _point.y + m02 * _point.z + m03;
			res.y = m10 * _point.x + m11 * _point.y + m12 * _point.z + m13;
			res.z = m20 * _point.x + m21 * _point.y + m22 * _point.z + m23;
			return res;
		}

		public Vector3 MultiplyVector(Vector3 _vector)
		{
			Vector3 res;
			res.x = m00 * _vector.x + m01 * _vector.y + m02 * _vector.z;
			res.y = m10 * _vector.x + m11 * _vector.y + m12 * _vector.z;
			res.z = m20 * _vector.x + m21 * _vector.y + m22 * _vector.z;
			return res;
		}

		public static Matrix4x4 operator *(Matrix4x4 _lhs, Matrix4x4 _rhs)
		{
			Matrix4x4 res = new Matrix4x4();
			for (int r = 0; r < 4; r++)
			{
				for (int c = 0; c < 4; c++)
				{
					res[r, c] = _lhs[r, 0] * _rhs[0, c] + _lhs[r, 1] * _rhs[1, c] + _lhs[r, 2] * _rhs[2, c] + _lhs[r, 3] * _rhs[3, c];
				}
			}
			return res;
		}

		public static Vector4 operator *(Matrix4x4 _lhs, Vector4 _v)
		{
			Vector4 res;
			res.x = _lhs.m00 * _v.x + _lhs.m01 * _v.y + _lhs.m02 * _v.z + _lhs.m03 * _v.w;
			res.y = _lhs.m10 * _v.x + _lhs.m11 * _v.y + _lhs.m12 * _v.z + _lhs.m13 * _v.w;
			res.z = _lhs.m20 * _v.x + _lhs.m21 * _v.y + _lhs.m22 * _v.z + _lhs.m23 * _v.w;
			res.w = _lhs.m30 * _v.x + _lhs.m31 * _v.y + _lhs.m32 * _v.z + _lhs.m33 * _v.w;
			return res;
		}

		public static bool operator ==(Matrix4x4 _lhs, Matrix4x4 _rhs)
		{
			return _lhs.GetColumn(0) == _rhs.GetColumn(0) && _lhs.GetColumn(1) == _rhs.GetColumn(1)
				&& _lhs.GetColumn(2) == _rhs.GetColumn(2) && _lhs.GetColumn(3) == _rhs.GetColumn(3);
		}

		public static bool operator !=(Matrix4x4 _lhs, Matrix4x4 _rhs) { return !(_lhs == _rhs); }

		public override bool Equals(object _other)
		{
			if (!(_other is Matrix4x4))
			{
				return false;
			}
			Matrix4x4 m = (Matrix4x4)_other;
			for (int i = 0; i < 16; i++)
			{
				if (!this[i].Equals(m[i]))
				{
					return false;
				}
			}
			return true;
		}

		public override int GetHashCode()
		{
			return GetColumn(0).GetHashCode() ^ (GetColumn(1).GetHashCode() << 2) ^ (GetColumn(2).GetHashCode() >> 2) ^ (GetColumn(3).GetHashCode() >> 1);
		}

		public override string ToString()
		{
			string s = "";
			for (int r = 0; r < 4; r++)
			{
				s += FloatFormat.Fixed(this[r, 0], 5) + "\t" + FloatFormat.Fixed(this[r, 1], 5) + "\t" + FloatFormat.Fixed(this[r, 2], 5) + "\t" + FloatFormat.Fixed(this[r, 3], 5) + "\n";
			}
			return s;
		}
	}
}
