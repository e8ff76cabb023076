using UnityEngine;
using System;
using System.Collections.Generic;

namespace MallMiniGame
{
	/*
	 * Script which intercept the collision event from corn shoot
	 * Simple script but I can not check collision event from a mono behaviour script, so this script
	 * in attached to corn shoot
	 */
	public class CornFXTrigger : MonoBehaviour
	{
		/*
		 * If the particle system called and sent event from rabbid this variable should be set
		 * else an error will be thrown
		 */
		public CornFx collisionReceiverScript;

		public ParticleSystem mParticleSystem;

		private List<ParticleCollisionEvent> collisions;

		private CornHit rabbidHit;

		/*
		 * Required when calling SendEventMessage
		 * The object which has collided
		 */
		public void OnParticleCollision(GameObject _obj)
		{
			// Throws before any hit effect plays when no receiver is set.
			if(collisionReceiverScript == null)
			{
				throw new Exception("No collision receiver script attched");
			}
			collisionReceiverScript.OnReceivedParticleCollision(_obj);
			// A new list is allocated on every collision call.
			collisions = new List<ParticleCollisionEvent>();
			mParticleSystem.GetCollisionEvents(_obj, collisions);

			// One hit effect per collision event: "RabbidHit" on NPCs, "GroundHit" otherwise. Both
			// must be registered as CornHit, or GetObjectOfType throws.
			if(_obj.GetComponent<NPC_Controller>())
			{
				for (int i = 0; i < collisions.Count; i++)
				{
					rabbidHit = (CornHit)itemChameleonGun.poolManager.GetObjectOfType(typeof(CornHit), "RabbidHit");
					rabbidHit.PlayAtPosition(collisions[i].intersection);
				}
			}
			else
			{
				for (int i = 0; i < collisions.Count; i++)
				{
					rabbidHit = (CornHit)itemChameleonGun.poolManager.GetObjectOfType(typeof(CornHit), "GroundHit");
					rabbidHit.PlayAtPosition(collisions[i].intersection);
				}
			}
		}
	}
}
