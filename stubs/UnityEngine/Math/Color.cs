// Stand-in for UnityEngine.Color (skeleton; filled by the maths part).
namespace UnityEngine
{
	public struct Color
	{
		public float r, g, b, a;
		public Color(float _r, float _g, float _b, float _a = 1f) { r = _r; g = _g; b = _b; a = _a; }
	}
}
