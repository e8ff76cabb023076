/*
 * Pooled particle effect that either sits at a local offset with reset rotation or at a world
 * position, plays its particle system, and waits in a coroutine until the system stops playing
 * before returning itself to the shared pool.
 */
namespace MallMiniGame
{
	using System.Collections;
	using UnityEngine;

	public class GenericFXController : MonoBehaviour, IPoolableObject
	{
		public ParticleSystem connectedParticle;
		public GenericFXType fxType;

		public void PlayAtLocalPosition(Vector3 _localOffset)
		{
			transform.localPosition = _localOffset;
			transform.localRotation = Quaternion.identity;
			connectedParticle.Play();
			StartCoroutine(waitToRepool());
		}

		public void PlayAtPosition(Vector3 _position)
		{
			transform.position = _position;
			connectedParticle.Play();
			StartCoroutine(waitToRepool());
		}

		public void RepoolObject()
		{
			// The pool key is the enum name of fxType, so code that requests this effect must pass
			// the same string.
			itemChameleonGun.poolManager.AddObjectInPool(typeof(GenericFXController), fxType.ToString(), this);
			transform.SetParent(null);
			transform.position = new Vector3(0, -10000, 0);
		}

		IEnumerator waitToRepool()
		{
			while(connectedParticle.isPlaying)
			{
				yield return null;
			}
			RepoolObject();
		}
	}
}
