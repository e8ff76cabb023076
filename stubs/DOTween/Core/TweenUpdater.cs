// Stand-in for DOTween's DG.Tweening.Core.DOTweenComponent: the hidden, scene-surviving MonoBehaviour that steps every
// tween in its Update with Time.deltaTime. Created with the first tween; when it has been destroyed (an engine reset
// destroys everything) its tweens go with it and the next tween creates a new one.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening.Core
{
	internal sealed class TweenUpdater : MonoBehaviour
	{
		private static TweenUpdater s_instance;

		private readonly List<Tween> m_tweens = new List<Tween>();

		public static void Add(Tween _tween)
		{
			if (s_instance == null)
			{
				GameObject go = new GameObject("[DOTween]");
				DontDestroyOnLoad(go);
				s_instance = go.AddComponent<TweenUpdater>();
			}
			s_instance.m_tweens.Add(_tween);
		}

		private void Update()
		{
			// Tweens created by callbacks during this loop are stepped from the next frame.
			Tween[] tweens = m_tweens.ToArray();
			for (int i = 0; i < tweens.Length; i++)
			{
				if (!tweens[i].Step(Time.deltaTime))
				{
					m_tweens.Remove(tweens[i]);
				}
			}
		}
	}
}
