// Stand-in for DOTween's DG.Tweening.Plugins.PathPlugin: moves a Transform along a Path, turning it to face along the
// path when asked (SetLookAt), leaving locked axes at their start values (SetOptions).
using UnityEngine;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;

namespace DG.Tweening.Plugins
{
	internal sealed class PathPlugin : ABSTweenPlugin<Vector3, Path, PathOptions>
	{
		public static readonly PathPlugin Instance = new PathPlugin();

		public override float ChangeLength(TweenerCore<Vector3, Path, PathOptions> _tween)
		{
			return _tween.endValue.length;
		}

		public override void Startup(TweenerCore<Vector3, Path, PathOptions> _tween)
		{
			Transform transform = (Transform)_tween.target;
			_tween.plugOptions.startupPosition = transform.position;
			_tween.plugOptions.startupEuler = transform.eulerAngles;
			_tween.endValue.Build(transform.position, _tween.plugOptions.isClosedPath);
		}

		public override void Apply(TweenerCore<Vector3, Path, PathOptions> _tween, float _position, int _loop)
		{
			Transform transform = (Transform)_tween.target;
			Path path = _tween.endValue;
			PathOptions options = _tween.plugOptions;
			Vector3 offset = _loop * (path.end - path.start);
			Vector3 position = path.GetPoint(_position) + offset;
			transform.position = Lock(position, options.startupPosition, options.lockPositionAxis);

			if (!options.orientToPath)
			{
				return;
			}
			Vector3 direction;
			float ahead = _position + options.lookAhead;
			if (ahead <= 1f)
			{
				direction = path.GetPoint(ahead) - path.GetPoint(_position);
			}
			else if (options.isClosedPath)
			{
				direction = path.GetPoint(ahead - 1f) - path.GetPoint(_position);
			}
			else
			{
				direction = path.GetPoint(1f) - path.GetPoint(_position - options.lookAhead);
			}
			if (options.mode == PathMode.TopDown2D)
			{
				direction.y = 0f;
			}
			if (direction.sqrMagnitude < 1e-10f)
			{
				return;
			}
			Vector3 up = options.up ?? Vector3.up;
			Quaternion rotation = Quaternion.LookRotation(direction, up);
			if (options.forward.HasValue)
			{
				rotation = rotation * Quaternion.Inverse(Quaternion.LookRotation(options.forward.Value, up));
			}
			if (options.lockRotationAxis == AxisConstraint.None)
			{
				transform.rotation = rotation;
			}
			else
			{
				transform.eulerAngles = Lock(rotation.eulerAngles, options.startupEuler, options.lockRotationAxis);
			}
		}

		private static Vector3 Lock(Vector3 _value, Vector3 _start, AxisConstraint _axes)
		{
			if ((_axes & AxisConstraint.X) != 0)
			{
				_value.x = _start.x;
			}
			if ((_axes & AxisConstraint.Y) != 0)
			{
				_value.y = _start.y;
			}
			if ((_axes & AxisConstraint.Z) != 0)
			{
				_value.z = _start.z;
			}
			return _value;
		}
	}
}
