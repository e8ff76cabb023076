// Stand-in for DOTween's DG.Tweening.Plugins.Core.ABSTweenPlugin<T1, T2, TPlugOptions>: the code that moves one kind of
// TweenerCore's value.
using DG.Tweening.Core;

namespace DG.Tweening.Plugins.Core
{
	internal abstract class ABSTweenPlugin<T1, T2, TPlugOptions> where TPlugOptions : struct
	{
		public abstract float ChangeLength(TweenerCore<T1, T2, TPlugOptions> _tween);

		public abstract void Startup(TweenerCore<T1, T2, TPlugOptions> _tween);

		public abstract void Apply(TweenerCore<T1, T2, TPlugOptions> _tween, float _position, int _loop);
	}
}
