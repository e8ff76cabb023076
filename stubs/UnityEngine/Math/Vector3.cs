// Stand-in for UnityEngine.Vector3 (skeleton; filled by the maths part).
namespace UnityEngine
{
	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float _x, float _y, float _z) { x = _x; y = _y; z = _z; }
	}
}
