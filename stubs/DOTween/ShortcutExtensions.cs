// Stand-in for DOTween's DG.Tweening.ShortcutExtensions: DOPath, the tween moving a Transform through waypoints
// (starting from where the Transform is when the tween starts). `duration` is in seconds, or a speed in units per
// second once SetSpeedBased is set. The gizmo colour only concerns the editor.
using UnityEngine;
using DG.Tweening.Core;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		public static TweenerCore<Vector3, Path, PathOptions> DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
		{
			TweenerCore<Vector3, Path, PathOptions> tween = new TweenerCore<Vector3, Path, PathOptions>(target, new Path(pathType, path, resolution), duration, PathPlugin.Instance);
			tween.plugOptions.mode = pathMode;
			return tween;
		}
	}
}
