// Stand-in for DOTween's DG.Tweening.Plugins.Options.PathOptions: the settings of a path tween (SetLookAt, SetOptions).
using UnityEngine;

namespace DG.Tweening.Plugins.Options
{
	public struct PathOptions
	{
		public PathMode mode;
		public bool isClosedPath;
		public AxisConstraint lockPositionAxis;
		public AxisConstraint lockRotationAxis;
		// Set by SetLookAt: the target faces the point `lookAhead` (a fraction of the path) ahead of it.
		public bool orientToPath;
		public float lookAhead;
		public Vector3? forward;
		public Vector3? up;

		internal Vector3 startupPosition;
		internal Vector3 startupEuler;
	}
}
