// Stand-in for DOTween's DG.Tweening.LoopType: how a looping tween starts each new loop.
namespace DG.Tweening
{
	public enum LoopType
	{
		// Each loop starts again from the beginning.
		Restart,
		// Every other loop plays backwards.
		Yoyo,
		// Each loop starts where the previous one ended (a path is moved on by its start-to-end offset).
		Incremental
	}
}
