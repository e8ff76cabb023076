// Stand-in for UnityEngine.Color32: Unity's 8-bit-per-channel colour, with the Unity 5 conversions to and from Color.
using System.Globalization;

namespace UnityEngine
{
	public struct Color32
	{
		public byte r;
		public byte g;
		public byte b;
		public byte a;

		public Color32(byte _r, byte _g, byte _b, byte _a)
		{
			r = _r;
			g = _g;
			b = _b;
			a = _a;
		}

		/// <summary>Unity 5 conversion: each channel clamped to [0,1], times 255, truncated.</summary>
		public static implicit operator Color32(Color _c)
		{
			// Current Unity rounds instead: 0.5 gives 128, here 127.
			return new Color32((byte)(Mathf.Clamp01(_c.r) * 255f), (byte)(Mathf.Clamp01(_c.g) * 255f), (byte)(Mathf.Clamp01(_c.b) * 255f), (byte)(Mathf.Clamp01(_c.a) * 255f));
		}

		public static implicit operator Color(Color32 _c)
		{
			return new Color(_c.r / 255f, _c.g / 255f, _c.b / 255f, _c.a / 255f);
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "RGBA({0}, {1}, {2}, {3})", r, g, b, a);
		}
	}
}
