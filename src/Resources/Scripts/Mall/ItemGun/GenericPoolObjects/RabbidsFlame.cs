/*
 * Flame effect attached to an NPC. Init parents it to the NPC and sets isCodeRabbid when the NPC's
 * name contains "Code". Enabling the component plays the main system, and Update plays or stops
 * the secondary system as the NPC reaches or leaves its destination. The flame ends by disabling
 * the component once the NPC's PointOfInterest blackboard entry clears, or after Yielders.Get(3)
 * for a "Code" NPC. Init must run before the component is enabled, because OnEnable reads
 * npcController.
 */
namespace MallMiniGame
{
	using UnityEngine;
	using System.Collections;
	using DG.Tweening;

	public class RabbidsFlame : MonoBehaviour
	{
		[SerializeField]
		public ParticleSystem mainParticleSystem;
		[SerializeField]
		public ParticleSystem secondaryParticleSystem;

		private NPC_Controller npcController;
		private POI_MallBack poiMall;
		private bool destinationReach;
		public bool isCodeRabbid = false;

		public RabbidsFlame Init(NPC_Controller _npcController)
		{
			npcController = _npcController;
			transform.SetParent(npcController.transform);
			transform.localPosition = Vector3.zero;
			transform.localRotation = Quaternion.identity;

			if(npcController.transform.name.Contains("Code"))
				isCodeRabbid = true;

			return this;
		}

		void OnEnable()
		{
			if(secondaryParticleSystem == null)
			{
				return;
			}
			
			mainParticleSystem.Play();
			// The starting secondary state matches the NPC's current arrival, so Update only
			// reacts to later changes.
			destinationReach = npcController.DestinationReached();
			if(destinationReach)
			{
				destinationReach = true;
				secondaryParticleSystem.Play();
			}

			if(isCodeRabbid)
				StartCoroutine(codeRabbidFlameEnd());
		}

		void OnDisable()
		{
			if(mainParticleSystem == null)
			{
				return;
			}
			mainParticleSystem.Stop();
			secondaryParticleSystem.Stop();
		}


		void Update()
		{
			// poiMall is cached the first time the NPC has a PointOfInterest, so the check further
			// down can detect when that entry is later cleared.
			if(poiMall == null && npcController.m_blackboard.GetValue<Transform>("PointOfInterest") != null)
			{
				poiMall = npcController.m_blackboard.GetValue<Transform>("PointOfInterest").GetComponent<POI_MallBack>();
			}

			if(npcController != null)
			{
				if(npcController.DestinationReached() && !destinationReach)
				{
					destinationReach = true;
					secondaryParticleSystem.Play();
				}
				else if(!npcController.DestinationReached() && destinationReach)
				{
					destinationReach = false;
					secondaryParticleSystem.Stop();
				}
			}

			if(poiMall != null && npcController.m_blackboard.GetValue<Transform>("PointOfInterest") == null)
			{
				poiMall = null;
				OnEndFlame();
			}
		}

		void OnEndFlame()
		{
			// Disabling the component triggers OnDisable, which stops both particle systems.
			enabled = false;
		}

		private IEnumerator codeRabbidFlameEnd()
		{
			yield return Yielders.Get(3);
			OnEndFlame();
		}
	}
}
