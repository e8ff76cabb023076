/*
 * Pooled corn projectile effect. Init stores two Wwise event IDs, Shoot activates, places and aims
 * the object and plays both particle systems, and a particle collision routes the hit to an
 * ingredient or NPC and posts the matching sound. Either a collision or the main system dying
 * sends it back to the pool, and RepoolObject stops coroutines first so the wait loop cannot
 * repool it a second time.
 */
namespace MallMiniGame
{
	using UnityEngine;
	using System.Collections;

	public class CornFx : MonoBehaviour, IPoolableObject
	{
		[SerializeField]
		public ParticleSystem mainParticleSystem;
		[SerializeField]
		public ParticleSystem secondaryParticleSystem;

		public bool Initialized { get; set; }

		private uint wwiseObjectImpactID;
		private uint wwiseRabbidHitGenID;

		public void Init(uint _objectHit, uint _rabbidHit)
		{
			wwiseObjectImpactID = _objectHit;
			wwiseRabbidHitGenID = _rabbidHit;
			Initialized = true;
		}

		public void Shoot(Vector3 _position, Vector3 _rotation)
		{
			gameObject.SetActive(true);
			transform.position = _position;

			// Aims at the reticle only while the reticle object is active; otherwise the given
			// Euler angles are used.
			if(RaycastManager.Instance.m_reticleDisplay.gameObject.activeSelf)
			{
				transform.LookAt(RaycastManager.Instance.m_reticleDisplay.transform);
			}
			else
			{
				transform.rotation = Quaternion.Euler(_rotation);
			}
			
			mainParticleSystem.Play();
			secondaryParticleSystem.Play();
			StartCoroutine(waitToRepool());
		}

		public void OnReceivedParticleCollision(GameObject _other)
		{
			Ingredient ingredient;
			NPC_Controller npcController = null;
			// An ingredient held by an NPC passes the hit on to that NPC, while a free ingredient
			// takes the hit along the effect's forward direction.
			if(StaticMethods.HasComponent<Ingredient>(_other, out ingredient))
			{
				if(ingredient.npcController != null)
				{
					npcController = ingredient.npcController;
				}
				else
				{
					ingredient.TakeHit(transform.forward);
				}
			}

			if(npcController == null)
			{
				npcController = _other.GetComponent<NPC_Controller>();
			}
			// The rabbid sound plays only when an NPC was found, either through the ingredient or
			// on the hit object itself; every other hit posts the object impact sound.
			if(npcController != null)
			{
				npcController.SendEvent(new CornHitEvent(HitEvent.HitType.Burst, Time.time));
				AkSoundEngine.PostEvent(wwiseRabbidHitGenID, _other);
			}
			else
			{
				AkSoundEngine.PostEvent(wwiseObjectImpactID, _other);
			}
			RepoolObject();
		}

		public void RepoolObject()
		{
			StopAllCoroutines();
			transform.position = new Vector3(0, -10000, 0);
			itemChameleonGun.poolManager.AddObjectInPool(typeof(CornFx), string.Empty, this);
            gameObject.SetActive(false);
		}

		IEnumerator waitToRepool()
		{
			while(mainParticleSystem.IsAlive())
			{
				yield return null;
			}
			RepoolObject();
		}
	}
}
