// Stand-in for DOTween's DG.Tweening.Core.TweenerCore<T1, T2, TPlugOptions>: a tweener of a T1 value whose end is
// described by a T2 (for DOPath: a Vector3 position along a Path) with plugin options, moved by its plugin.
using DG.Tweening.Plugins.Core;

namespace DG.Tweening.Core
{
	public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
	{
		public T2 endValue;
		public TPlugOptions plugOptions;

		internal readonly ABSTweenPlugin<T1, T2, TPlugOptions> m_plugin;

		internal TweenerCore(object _target, T2 _endValue, float _duration, ABSTweenPlugin<T1, T2, TPlugOptions> _plugin)
		{
			target = _target;
			endValue = _endValue;
			m_duration = _duration;
			m_plugin = _plugin;
		}

		internal override float ChangeLength()
		{
			return m_plugin.ChangeLength(this);
		}

		internal override void Startup()
		{
			m_plugin.Startup(this);
		}

		internal override void Apply(float _position, int _loop)
		{
			m_plugin.Apply(this, _position, _loop);
		}
	}
}
