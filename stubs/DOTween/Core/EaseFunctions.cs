// Stand-in for DOTween's DG.Tweening.Core.Easing.EaseManager: the easing curves (Robert Penner's equations, with
// DOTween's default overshoot 1.70158), mapping a tween's time fraction (0..1) to its value fraction.
using System;

namespace DG.Tweening.Core
{
	internal static class EaseFunctions
	{
		/// <summary>
		/// Overshoot is fixed in this stub, unlike DOTween, where each tween can set its own
		/// overshoot, amplitude and period; the elastic periods below are fixed too.
		/// </summary>
		private const float c_overshoot = 1.70158f;
		private const float c_halfPi = (float)(Math.PI / 2.0);

		/// <summary>
		/// Takes only the time fraction, unlike DOTween's EaseManager.Evaluate, which also takes
		/// the elapsed time and the duration.
		/// </summary>
		public static float Evaluate(Ease _ease, float _t)
		{
			switch (_ease)
			{
				case Ease.Linear:
					return _t;
				case Ease.InSine:
					return 1f - (float)Math.Cos(_t * c_halfPi);
				case Ease.OutSine:
					return (float)Math.Sin(_t * c_halfPi);
				case Ease.InOutSine:
					return -0.5f * ((float)Math.Cos(Math.PI * _t) - 1f);
				case Ease.InQuad:
					return _t * _t;
				case Ease.Unset:
				case Ease.OutQuad:
					return -_t * (_t - 2f);
				case Ease.InOutQuad:
					return _t < 0.5f ? 2f * _t * _t : -1f + (4f - 2f * _t) * _t;
				case Ease.InCubic:
					return _t * _t * _t;
				case Ease.OutCubic:
					return Pow(_t - 1f, 3) + 1f;
				case Ease.InOutCubic:
					return _t < 0.5f ? 4f * _t * _t * _t : 0.5f * Pow(2f * _t - 2f, 3) + 1f;
				case Ease.InQuart:
					return Pow(_t, 4);
				case Ease.OutQuart:
					return 1f - Pow(_t - 1f, 4);
				case Ease.InOutQuart:
					return _t < 0.5f ? 8f * Pow(_t, 4) : 1f - 0.5f * Pow(2f * _t - 2f, 4);
				case Ease.InQuint:
					return Pow(_t, 5);
				case Ease.OutQuint:
					return Pow(_t - 1f, 5) + 1f;
				case Ease.InOutQuint:
					return _t < 0.5f ? 16f * Pow(_t, 5) : 0.5f * Pow(2f * _t - 2f, 5) + 1f;
				case Ease.InExpo:
					return _t <= 0f ? 0f : (float)Math.Pow(2.0, 10.0 * (_t - 1.0));
				case Ease.OutExpo:
					return _t >= 1f ? 1f : 1f - (float)Math.Pow(2.0, -10.0 * _t);
				case Ease.InOutExpo:
					if (_t <= 0f || _t >= 1f)
					{
						return _t <= 0f ? 0f : 1f;
					}
					return _t < 0.5f ? 0.5f * (float)Math.Pow(2.0, 20.0 * _t - 10.0) : 1f - 0.5f * (float)Math.Pow(2.0, -20.0 * _t + 10.0);
				case Ease.InCirc:
					return 1f - (float)Math.Sqrt(1f - _t * _t);
				case Ease.OutCirc:
					return (float)Math.Sqrt(1f - (_t - 1f) * (_t - 1f));
				case Ease.InOutCirc:
					return _t < 0.5f ? 0.5f * (1f - (float)Math.Sqrt(1f - 4f * _t * _t)) : 0.5f * ((float)Math.Sqrt(1f - (2f * _t - 2f) * (2f * _t - 2f)) + 1f);
				case Ease.InElastic:
					return 1f - OutElastic(1f - _t, 0.3f);
				case Ease.OutElastic:
					return OutElastic(_t, 0.3f);
				case Ease.InOutElastic:
					return _t < 0.5f ? 0.5f * (1f - OutElastic(1f - 2f * _t, 0.45f)) : 0.5f * OutElastic(2f * _t - 1f, 0.45f) + 0.5f;
				case Ease.InBack:
					return _t * _t * ((c_overshoot + 1f) * _t - c_overshoot);
				case Ease.OutBack:
					return 1f - Evaluate(Ease.InBack, 1f - _t);
				case Ease.InOutBack:
					return _t < 0.5f ? 0.5f * InBack(2f * _t, c_overshoot * 1.525f) : 1f - 0.5f * InBack(2f - 2f * _t, c_overshoot * 1.525f);
				case Ease.InBounce:
					return 1f - OutBounce(1f - _t);
				case Ease.OutBounce:
					return OutBounce(_t);
				case Ease.InOutBounce:
					return _t < 0.5f ? 0.5f * (1f - OutBounce(1f - 2f * _t)) : 0.5f * OutBounce(2f * _t - 1f) + 0.5f;
				default:
					return _t;
			}
		}

		private static float Pow(float _value, int _power)
		{
			return (float)Math.Pow(_value, _power);
		}

		private static float InBack(float _t, float _overshoot)
		{
			return _t * _t * ((_overshoot + 1f) * _t - _overshoot);
		}

		private static float OutElastic(float _t, float _period)
		{
			if (_t <= 0f || _t >= 1f)
			{
				return _t <= 0f ? 0f : 1f;
			}
			float s = _period / 4f;
			return (float)(Math.Pow(2.0, -10.0 * _t) * Math.Sin((_t - s) * (2.0 * Math.PI) / _period)) + 1f;
		}

		private static float OutBounce(float _t)
		{
			if (_t < 1f / 2.75f)
			{
				return 7.5625f * _t * _t;
			}
			if (_t < 2f / 2.75f)
			{
				_t -= 1.5f / 2.75f;
				return 7.5625f * _t * _t + 0.75f;
			}
			if (_t < 2.5f / 2.75f)
			{
				_t -= 2.25f / 2.75f;
				return 7.5625f * _t * _t + 0.9375f;
			}
			_t -= 2.625f / 2.75f;
			return 7.5625f * _t * _t + 0.984375f;
		}
	}
}
