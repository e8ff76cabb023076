// Stand-in for UnityEngine.Random: Unity's xorshift128 generator, seeded by InitState (from the clock until then).
using System;

namespace UnityEngine
{
	public static class Random
	{
		private static uint s_x;
		private static uint s_y;
		private static uint s_z;
		private static uint s_w;
		private static int s_seed;

		static Random()
		{
			InitState(Environment.TickCount);
		}

		public static void InitState(int _seed)
		{
			s_seed = _seed;
			s_x = (uint)_seed;
			s_y = s_x * 1812433253u + 1u;
			s_z = s_y * 1812433253u + 1u;
			s_w = s_z * 1812433253u + 1u;
		}

		[Obsolete("Deprecated. Use InitState() function or Random.state property instead.")]
		public static int seed
		{
			get { return s_seed; }
			set { InitState(value); }
		}

		/// <summary>A float in [0,1], both ends included.</summary>
		public static float value { get { return NextFloat(); } }

		/// <summary>A float in [_min,_max], both ends included.</summary>
		public static float Range(float _min, float _max)
		{
			float t = NextFloat();
			return _min * t + (1f - t) * _max;
		}

		/// <summary>An int in [_min,_max) (or (_max,_min] when _min &gt; _max); _min when they are equal.</summary>
		public static int Range(int _min, int _max)
		{
			if (_min < _max)
			{
				uint dif = (uint)(_max - _min);
				return (int)(NextUInt() % dif) + _min;
			}
			if (_min > _max)
			{
				uint dif = (uint)(_min - _max);
				return _min - (int)(NextUInt() % dif);
			}
			return _min;
		}

		public static Vector3 onUnitSphere { get { return RandomUnitVector(); } }

		public static Vector3 insideUnitSphere
		{
			get
			{
				Vector3 v = RandomUnitVector();
				return v * MathF.Pow(NextFloat(), 1f / 3f);
			}
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				float a = NextFloat() * 2f * Mathf.PI;
				Vector2 v = new Vector2(MathF.Cos(a), MathF.Sin(a));
				return v * MathF.Sqrt(Range(0f, 1f));
			}
		}

		public static Quaternion rotation
		{
			get
			{
				Quaternion q = new Quaternion(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
				float mag = MathF.Sqrt(Quaternion.Dot(q, q));
				if (mag < Vector3.kEpsilon)
				{
					return Quaternion.identity;
				}
				return new Quaternion(q.x / mag, q.y / mag, q.z / mag, q.w / mag);
			}
		}

		private static uint NextUInt()
		{
			uint t = s_x ^ (s_x << 11);
			s_x = s_y;
			s_y = s_z;
			s_z = s_w;
			s_w = (s_w ^ (s_w >> 19)) ^ (t ^ (t >> 8));
			return s_w;
		}

		private static float NextFloat()
		{
			return (NextUInt() & 0x007FFFFFu) * (1f / 8388607f);
		}

		private static Vector3 RandomUnitVector()
		{
			float z = NextFloat() * 2f - 1f;
			float a = NextFloat() * 2f * Mathf.PI;
			float r = MathF.Sqrt(1f - z * z);
			return new Vector3(r * MathF.Cos(a), r * MathF.Sin(a), z);
		}
	}
}
