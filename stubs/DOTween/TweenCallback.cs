// Stand-in for DOTween's DG.Tweening.TweenCallback: the callback of OnComplete.
namespace DG.Tweening
{
	public delegate void TweenCallback();
}
