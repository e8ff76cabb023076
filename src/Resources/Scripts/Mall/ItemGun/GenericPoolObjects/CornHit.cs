/*
 * Pooled impact effect that plays two particle systems at a point and, once neither is alive,
 * parks itself far below the scene, returns to the pool under its id and deactivates.
 */
namespace MallMiniGame
{
	using System.Collections;
	using UnityEngine;

	public class CornHit : MonoBehaviour, IPoolableObject
	{
		public ParticleSystem mainParticleSystem;
		public ParticleSystem secondaryParticleSystem;
		public string id;

		public void PlayAtPosition(Vector3 _position)
		{
			transform.position = _position;
			gameObject.SetActive(true);
			mainParticleSystem.Play();
			secondaryParticleSystem.Play();
			StartCoroutine(waitToRepool());
		}

		public void RepoolObject()
		{
			transform.position = new Vector3(0, -10000, 0);
			itemChameleonGun.poolManager.AddObjectInPool(typeof(CornHit), id, this);
			gameObject.SetActive(false);
		}

		private IEnumerator waitToRepool()
		{
			// Loops while either system is alive, so repooling waits until both have finished.
			while(mainParticleSystem.IsAlive() || secondaryParticleSystem.IsAlive())
			{
				yield return null;
			}
			RepoolObject();
		}
	}
}
