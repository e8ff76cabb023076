// Stand-in for DOTween's DG.Tweening.PathMode: how a path tween orients its target (TopDown2D turns it around Y only).
namespace DG.Tweening
{
	public enum PathMode
	{
		Ignore,
		Full3D,
		TopDown2D,
		Sideways2D
	}
}
