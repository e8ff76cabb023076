// Stand-in for UnityEngine.Quaternion (skeleton; filled by the maths part).
namespace UnityEngine
{
	public struct Quaternion
	{
		public float x, y, z, w;
		public Quaternion(float _x, float _y, float _z, float _w) { x = _x; y = _y; z = _z; w = _w; }
	}
}
