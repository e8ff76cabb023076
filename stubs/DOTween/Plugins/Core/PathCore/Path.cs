// Stand-in for DOTween's DG.Tweening.Plugins.Core.PathCore.Path: the waypoints of a path tween. When the tween starts,
// the target's position is put in front of them (and again at the end for a closed path), and the path is measured
// so that the target moves along it at constant speed: straight between waypoints (Linear) or along a Catmull-Rom
// curve sampled `subdivisionsXSegment` times a segment (CatmullRom).
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening.Plugins.Core.PathCore
{
	public class Path
	{
		public PathType type;
		public int subdivisionsXSegment;
		public Vector3[] wps;
		public float length;

		private Vector3[] m_points;
		private float[] m_distances;

		public Path(PathType _type, Vector3[] _waypoints, int _subdivisionsXSegment)
		{
			type = _type;
			wps = _waypoints;
			subdivisionsXSegment = _subdivisionsXSegment;
		}

		internal Vector3 start
		{
			get { return m_points[0]; }
		}

		internal Vector3 end
		{
			get { return m_points[m_points.Length - 1]; }
		}

		internal void Build(Vector3 _start, bool _closed)
		{
			List<Vector3> controls = new List<Vector3>();
			controls.Add(_start);
			controls.AddRange(wps);
			if (_closed)
			{
				controls.Add(_start);
			}
			List<Vector3> points = new List<Vector3>();
			points.Add(controls[0]);
			int subdivisions = type == PathType.CatmullRom ? Mathf.Max(1, subdivisionsXSegment) : 1;
			for (int i = 0; i < controls.Count - 1; i++)
			{
				if (subdivisions == 1)
				{
					points.Add(controls[i + 1]);
					continue;
				}
				Vector3 p0 = i > 0 ? controls[i - 1] : (_closed && controls.Count > 2 ? controls[controls.Count - 2] : controls[i]);
				Vector3 p1 = controls[i];
				Vector3 p2 = controls[i + 1];
				Vector3 p3 = i + 2 < controls.Count ? controls[i + 2] : (_closed && controls.Count > 2 ? controls[1] : controls[i + 1]);
				for (int s = 1; s <= subdivisions; s++)
				{
					float t = (float)s / subdivisions;
					points.Add(CatmullRom(p0, p1, p2, p3, t));
				}
			}
			m_points = points.ToArray();
			m_distances = new float[m_points.Length];
			length = 0f;
			for (int i = 1; i < m_points.Length; i++)
			{
				length += Vector3.Distance(m_points[i - 1], m_points[i]);
				m_distances[i] = length;
			}
		}

		// The point at `_percentage` (0..1) of the path's length.
		internal Vector3 GetPoint(float _percentage)
		{
			if (m_points.Length == 1 || length <= 0f)
			{
				return m_points[0];
			}
			float distance = Mathf.Clamp01(_percentage) * length;
			for (int i = 1; i < m_points.Length; i++)
			{
				if (distance <= m_distances[i])
				{
					float segment = m_distances[i] - m_distances[i - 1];
					float t = segment > 0f ? (distance - m_distances[i - 1]) / segment : 1f;
					return Vector3.Lerp(m_points[i - 1], m_points[i], t);
				}
			}
			return m_points[m_points.Length - 1];
		}

		private static Vector3 CatmullRom(Vector3 _p0, Vector3 _p1, Vector3 _p2, Vector3 _p3, float _t)
		{
			float t2 = _t * _t;
			float t3 = t2 * _t;
			return 0.5f * ((2f * _p1) + (_p2 - _p0) * _t + (2f * _p0 - 5f * _p1 + 4f * _p2 - _p3) * t2 + (3f * _p1 - _p0 - 3f * _p2 + _p3) * t3);
		}
	}
}
