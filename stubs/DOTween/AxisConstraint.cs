// Stand-in for DOTween's DG.Tweening.AxisConstraint: axes a path tween leaves alone (position or rotation).
namespace DG.Tweening
{
	[System.Flags]
	public enum AxisConstraint
	{
		None = 0,
		X = 2,
		Y = 4,
		Z = 8,
		W = 16
	}
}
