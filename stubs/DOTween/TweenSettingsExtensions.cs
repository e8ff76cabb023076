// Stand-in for DOTween's DG.Tweening.TweenSettingsExtensions: the chained settings of a tween, each returning the tween
// with its own type.
using UnityEngine;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;

namespace DG.Tweening
{
	public static class TweenSettingsExtensions
	{
		// The duration becomes a speed in units per second.
		public static T SetSpeedBased<T>(this T t) where T : Tween
		{
			t.mb_speedBased = true;
			return t;
		}

		// -1 loops forever; 0 counts as 1.
		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
		{
			t.m_loops = loops < -1 ? -1 : (loops == 0 ? 1 : loops);
			t.m_loopType = loopType;
			return t;
		}

		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			t.m_ease = ease;
			return t;
		}

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			t.m_onComplete = action;
			return t;
		}

		// The target turns to face the point `lookAhead` (a fraction of the path, at least 0.0001) ahead of it; its
		// `forwardDirection` axis (default its forward) is the one turned along the path, with `up` as up.
		public static TweenerCore<Vector3, Path, PathOptions> SetLookAt(this TweenerCore<Vector3, Path, PathOptions> t, float lookAhead, Vector3? forwardDirection = null, Vector3? up = null)
		{
			t.plugOptions.orientToPath = true;
			t.plugOptions.lookAhead = Mathf.Max(lookAhead, 0.0001f);
			t.plugOptions.forward = forwardDirection;
			t.plugOptions.up = up;
			return t;
		}

		// A closed path goes back to its start; locked axes keep their start values.
		public static TweenerCore<Vector3, Path, PathOptions> SetOptions(this TweenerCore<Vector3, Path, PathOptions> t, bool closePath, AxisConstraint lockPosition = AxisConstraint.None, AxisConstraint lockRotation = AxisConstraint.None)
		{
			t.plugOptions.isClosedPath = closePath;
			t.plugOptions.lockPositionAxis = lockPosition;
			t.plugOptions.lockRotationAxis = lockRotation;
			return t;
		}
	}
}
