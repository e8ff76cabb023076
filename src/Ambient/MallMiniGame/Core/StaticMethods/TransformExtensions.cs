/*
 * Starts a DOTween path tween on a transform that repeats the settings stored on a DOTweenPath
 * component: waypoints, duration, path type and mode, resolution, look-ahead, closed flag, loops
 * and ease. The two branches differ only in SetSpeedBased, which makes DOTween read the duration
 * value as a speed instead of a time.
 */
using DG.Tweening;
using UnityEngine;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using DG.Tweening.Plugins.Core.PathCore;

namespace MallMiniGame
{
	public static class TransformExtensions
	{
		public static void DOCopyPath (this Transform transform, DOTweenPath path)
		{
			if (path.isSpeedBased) {
				// Nothing is returned, so the caller keeps no handle to the new tween.
				transform.DOPath (path.wps.ToArray (), path.duration, path.pathType, path.pathMode, path.pathResolution, path.pathColor).SetSpeedBased ().SetLookAt (path.lookAhead, null, null).SetOptions (path.isClosedPath, AxisConstraint.None, AxisConstraint.None).SetLoops (path.loops, path.loopType).SetEase (path.easeType);
			} else {
				transform.DOPath (path.wps.ToArray (), path.duration, path.pathType, path.pathMode, path.pathResolution, path.pathColor).SetLookAt (path.lookAhead, null, null).SetOptions (path.isClosedPath, AxisConstraint.None, AxisConstraint.None).SetLoops (path.loops, path.loopType).SetEase (path.easeType);
			}

		}
	}
}
