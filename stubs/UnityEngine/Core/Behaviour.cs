// Stand-in for UnityEngine.Behaviour: a component that can be enabled and disabled (OnEnable/OnDisable).
namespace UnityEngine
{
	public class Behaviour : Component
	{
		internal bool mb_enabled = true;

		public bool enabled
		{
			get { return mb_enabled; }
			set
			{
				if (mb_enabled == value)
				{
					return;
				}
				mb_enabled = value;
				if (IsAlive() && m_gameObject.mb_live && mb_awoken)
				{
					if (value)
					{
						Lifecycle.EnableComponent(this);
					}
					else
					{
						Lifecycle.DisableComponent(this);
					}
				}
			}
		}

		public bool isActiveAndEnabled
		{
			get { return mb_enabled && IsAlive() && m_gameObject.mb_live; }
		}

		internal override bool IsRunnable()
		{
			return mb_enabled && !mb_destroyed && (object)m_gameObject != null && m_gameObject.mb_live;
		}
	}
}
