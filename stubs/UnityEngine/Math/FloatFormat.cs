// Stand-in helper (not a Unity type): formats floats as Unity's Mono runtime does in the maths types' ToString.
using System;
using System.Globalization;

namespace UnityEngine
{
	internal static class FloatFormat
	{
		/// <summary>
		/// Mono formats a float from its 7 significant digits, rounding half away from zero, and never prints "-0.0";
		/// .NET Core formats the exact binary value. This gives Mono's text: 2.25f is "2.3", -3.35f is "-3.4".
		/// </summary>
		internal static string Fixed(float _value, int _decimals)
		{
			if (float.IsNaN(_value) || float.IsInfinity(_value) || Math.Abs(_value) >= 1E+28f)
			{
				return _value.ToString("F" + _decimals, CultureInfo.InvariantCulture);
			}
			decimal d = decimal.Parse(_value.ToString("G7", CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture);
			d = decimal.Round(d, _decimals, MidpointRounding.AwayFromZero);
			if (d == 0m)
			{
				d = 0m;
			}
			return d.ToString("F" + _decimals, CultureInfo.InvariantCulture);
		}
	}
}
