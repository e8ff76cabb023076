// Stand-in for DOTween's DG.Tweening.Tweener: a tween of one value from a start to an end.
namespace DG.Tweening
{
	/// <summary>
	/// Empty in this stub, unlike DOTween's Tweener, which has methods such as ChangeEndValue.
	/// </summary>
	public abstract class Tweener : Tween
	{
	}
}
