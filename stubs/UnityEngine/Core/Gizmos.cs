// Stand-in for UnityEngine.Gizmos: editor drawing, which the stand-in does not do (the colour is kept).
namespace UnityEngine
{
	public sealed class Gizmos
	{
		public static Color color { get; set; }

		public static void DrawCube(Vector3 _center, Vector3 _size) { }
	}
}
