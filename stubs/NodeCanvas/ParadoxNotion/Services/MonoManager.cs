// Stand-in for ParadoxNotion's ParadoxNotion.Services.MonoManager: a hidden, scene-surviving MonoBehaviour created on
// first access that raises onLateUpdate in each LateUpdate. When it has been destroyed (an engine reset destroys
// everything), the next access creates a new one.
using System;
using UnityEngine;

namespace ParadoxNotion.Services
{
	public class MonoManager : MonoBehaviour
	{
		private static MonoManager s_current;

		public event Action onLateUpdate;

		public static MonoManager current
		{
			get
			{
				if (s_current == null)
				{
					GameObject go = new GameObject("_MonoManager");
					DontDestroyOnLoad(go);
					s_current = go.AddComponent<MonoManager>();
				}
				return s_current;
			}
		}

		private void LateUpdate()
		{
			if (onLateUpdate != null)
			{
				onLateUpdate();
			}
		}
	}
}
