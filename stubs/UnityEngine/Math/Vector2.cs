// Stand-in for UnityEngine.Vector2 (skeleton; filled by the maths part).
namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;
		public Vector2(float _x, float _y) { x = _x; y = _y; }
	}
}
