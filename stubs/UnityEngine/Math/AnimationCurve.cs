// Stand-in for UnityEngine.AnimationCurve: keys sorted by time, evaluated with Unity's Hermite interpolation of the
// tangents, clamped to the first and last key outside their range (Unity's default wrap mode).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationCurve
	{
		private List<Keyframe> m_keys = new List<Keyframe>();

		public AnimationCurve()
		{
		}

		public AnimationCurve(params Keyframe[] _keys)
		{
			keys = _keys;
		}

		/// <summary>A copy of the keys; setting replaces them (sorted by time).</summary>
		public Keyframe[] keys
		{
			get { return m_keys.ToArray(); }
			set
			{
				m_keys = new List<Keyframe>(value ?? new Keyframe[0]);
				SortKeys();
			}
		}

		/// <summary>The number of keys.</summary>
		public int length { get { return m_keys.Count; } }

		public Keyframe this[int _index] { get { return m_keys[_index]; } }

		public float Evaluate(float _time)
		{
			int count = m_keys.Count;
			if (count == 0)
			{
				return 0f;
			}
			if (count == 1 || _time <= m_keys[0].time)
			{
				return m_keys[0].value;
			}
			if (_time >= m_keys[count - 1].time)
			{
				return m_keys[count - 1].value;
			}
			int rhsIndex = 1;
			while (rhsIndex < count - 1 && m_keys[rhsIndex].time <= _time)
			{
				rhsIndex++;
			}
			// Only time, value and tangents are read. Unity also applies key weights when a key's
			// weightedMode enables them, so weighted keys evaluate differently here.
			Keyframe lhs = m_keys[rhsIndex - 1];
			Keyframe rhs = m_keys[rhsIndex];
			float dx = rhs.time - lhs.time;
			float m1 = 0f;
			float m2 = 0f;
			float t = 0f;
			if (dx != 0f)
			{
				t = (_time - lhs.time) / dx;
				m1 = lhs.outTangent * dx;
				m2 = rhs.inTangent * dx;
			}
			if (float.IsInfinity(m1) || float.IsNaN(m1) || float.IsInfinity(m2) || float.IsNaN(m2))
			{
				return lhs.value;
			}
			float t2 = t * t;
			float t3 = t2 * t;
			float a = 2f * t3 - 3f * t2 + 1f;
			float b = t3 - 2f * t2 + t;
			float c = t3 - t2;
			float d = -2f * t3 + 3f * t2;
			return a * lhs.value + b * m1 + c * m2 + d * rhs.value;
		}

		/// <summary>Adds a key with smooth tangents; -1 when a key already sits at that time.</summary>
		public int AddKey(float _time, float _value)
		{
			int index = AddKey(new Keyframe(_time, _value));
			if (index != -1)
			{
				SmoothTangents(index);
			}
			return index;
		}

		/// <summary>Adds the key in time order; -1 when a key already sits at that time.</summary>
		public int AddKey(Keyframe _key)
		{
			int index = 0;
			while (index < m_keys.Count && m_keys[index].time < _key.time)
			{
				index++;
			}
			if (index < m_keys.Count && m_keys[index].time == _key.time)
			{
				return -1;
			}
			m_keys.Insert(index, _key);
			return index;
		}

		public void RemoveKey(int _index)
		{
			m_keys.RemoveAt(_index);
		}

		public static AnimationCurve Linear(float _timeStart, float _valueStart, float _timeEnd, float _valueEnd)
		{
			if (_timeStart == _timeEnd)
			{
				return new AnimationCurve(new Keyframe(_timeStart, _valueStart));
			}
			float tangent = (_valueEnd - _valueStart) / (_timeEnd - _timeStart);
			return new AnimationCurve(new Keyframe(_timeStart, _valueStart, 0f, tangent), new Keyframe(_timeEnd, _valueEnd, tangent, 0f));
		}

		public static AnimationCurve EaseInOut(float _timeStart, float _valueStart, float _timeEnd, float _valueEnd)
		{
			if (_timeStart == _timeEnd)
			{
				return new AnimationCurve(new Keyframe(_timeStart, _valueStart));
			}
			return new AnimationCurve(new Keyframe(_timeStart, _valueStart, 0f, 0f), new Keyframe(_timeEnd, _valueEnd, 0f, 0f));
		}

		private void SortKeys()
		{
			// Stable sort by time (List.Sort is not stable).
			Keyframe[] sorted = new Keyframe[m_keys.Count];
			int[] order = new int[m_keys.Count];
			for (int i = 0; i < order.Length; i++)
			{
				order[i] = i;
			}
			Array.Sort(order, (_a, _b) =>
			{
				int c = m_keys[_a].time.CompareTo(m_keys[_b].time);
				return c != 0 ? c : _a.CompareTo(_b);
			});
			for (int i = 0; i < order.Length; i++)
			{
				sorted[i] = m_keys[order[i]];
			}
			m_keys = new List<Keyframe>(sorted);
		}

		// Unity's RecalculateSplineSlope with no bias: the slope to the neighbour(s), averaged in the middle.
		private void SmoothTangents(int _index)
		{
			int count = m_keys.Count;
			if (count < 2)
			{
				return;
			}
			Keyframe key = m_keys[_index];
			float m;
			if (_index == 0)
			{
				m = (m_keys[1].value - key.value) / (m_keys[1].time - key.time);
			}
			else if (_index == count - 1)
			{
				m = (key.value - m_keys[_index - 1].value) / (key.time - m_keys[_index - 1].time);
			}
			else
			{
				Keyframe prev = m_keys[_index - 1];
				Keyframe next = m_keys[_index + 1];
				float m1 = SafeDivide(key.value - prev.value, key.time - prev.time);
				float m2 = SafeDivide(next.value - key.value, next.time - key.time);
				m = 0.5f * m1 + 0.5f * m2;
			}
			key.inTangent = m;
			key.outTangent = m;
			m_keys[_index] = key;
		}

		private static float SafeDivide(float _y, float _x)
		{
			return Mathf.Abs(_x) > 1E-05f ? _y / _x : 0f;
		}
	}
}
