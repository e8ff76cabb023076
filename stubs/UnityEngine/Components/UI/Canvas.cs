// Stand-in for UnityEngine.Canvas and RectTransform: a canvas holds its enabled state; a rect transform is a Transform; nothing is laid out or drawn.
namespace UnityEngine
{
	public sealed class Canvas : Behaviour
	{
		private Canvas()
		{
		}
	}

	public sealed class RectTransform : Transform
	{
		private RectTransform()
		{
		}
	}
}
