/*
 * Scene singleton for the mall mini-game. While enabled it listens to spawn, game-state, teleport
 * and ingredient events. It activates rabbid NPCs at back-of-mall POIs, holds the list of
 * ingredients handed to rabbids, and gives out one flame effect per NPC index. The spawn event
 * must reach InitRabbids before PlayRabbidsFlame or the ingredient queries run, since InitRabbids
 * creates rabbidsFlames and sets ingredientsForRabbids. Update drives a one-shot tutorial hint
 * while the mall code is not picked, and counts down the cooldown for the plunger sentence.
 */
namespace MallMiniGame
{
	using System.Collections.Generic;
	using UnityEngine;

	public class Mall : Singleton<Mall>
	{
		[SerializeField]
		private NPC_Controller[] npcControllers;

		private NPC_Controller npcControllerStealIngredient;

		private RabbidsFlame[] rabbidsFlames;

		private List<Ingredient> ingredientsForRabbids;

		public MallConfig mallConfig;

		public bool gameEnd { get; private set; }

		private float delaySentencePlungersNotOnRabbids;

		void Start()
		{
            itemChameleonGun.poolManager.Init();
		}

		void OnEnable()
		{
			MallIngredientsSpawnController.OnIngredientsSpawnEvent += InitRabbids;
			GameState.OnChangeGameStatus += OnChangeGameStatus;
			GameState.OnActivateRabbid += OnActivateRabbid;
			itemTeleportGun.OnTeleportToWaypointEvent += OnChangeTeleportWaypoint;

			Ingredient.OnCollectByRabbidEvent += OnStealIngredient;
			BTAction_Mall.OnStartStealingIngredient += OnStartStealingIngredient;
		}

		void OnDisable()
		{
			MallIngredientsSpawnController.OnIngredientsSpawnEvent -= InitRabbids;
			GameState.OnChangeGameStatus -= OnChangeGameStatus;
			GameState.OnActivateRabbid -= OnActivateRabbid;
			itemTeleportGun.OnTeleportToWaypointEvent -= OnChangeTeleportWaypoint;

			Ingredient.OnCollectByRabbidEvent -= OnStealIngredient;
			BTAction_Mall.OnStartStealingIngredient -= OnStartStealingIngredient;
		}

		private void InitRabbids(List<Ingredient> _ingredientsForRabbids)
		{
			ingredientsForRabbids = _ingredientsForRabbids;
			// Sized to match npcControllers so an index from GetIndexNPCController addresses the
			// flame slot of the same NPC.
			rabbidsFlames = new RabbidsFlame[npcControllers.Length];
		}

		private void OnActivateRabbid(ActivateRabbid _activateRabbid)
		{
			if(!SaveData.IsCodePicked(Levels.Mall))
			{
				// Tutorial 202 is played only for rabbid 0, and only while the mall code has not
				// been picked.
				if(_activateRabbid.rabbidIndex == 0)
				{
					TutorialManager.Instance.PlayTutorial(tutorialID.Tuto_Mall_GEN_202);
				}
			}

			// The spawn pose comes from the back-mall POI set for the current teleport waypoint,
			// at the rabbid's index. Immunity is set before the NPC is activated.
			Vector3 pos = POIController.Instance.GetPOIBackMallScene(_activateRabbid.rabbidIndex).transform.position;
			npcControllers[_activateRabbid.rabbidIndex].transform.position = pos;
			npcControllers[_activateRabbid.rabbidIndex].mb_immuneCoucou = true;
			npcControllers[_activateRabbid.rabbidIndex].gameObject.SetActive(true);
		}

		void Update()
		{
			if(!SaveData.IsCodePicked(Levels.Mall))
			{
				IndicationTutorial();
			}

			// The cooldown counts down in seconds and stops at zero or just below, which
			// PlaySentencePlungersNotOnRabbids treats as ready.
			if(delaySentencePlungersNotOnRabbids > 0)
			{
				delaySentencePlungersNotOnRabbids -= Time.deltaTime;
			}
		}

		/// <summary>
		/// Fires when the NPC recorded at the start of a steal is still the one BTAction_Mall
		/// reports, and the stanag of its target ingredient is within
		/// MinDistancePlayIndicationTutorial of the NPC. A negative stanag local x picks tutorial
		/// 195, any other value picks 162. Clearing the reference afterwards makes it play once per
		/// steal.
		/// </summary>
		void IndicationTutorial()
		{
			if(npcControllerStealIngredient != null)
			{
				if(npcControllerStealIngredient == BTAction_Mall.npcControllerStealIngredient)
				{
					Transform targetObject = npcControllerStealIngredient.m_blackboard.GetValue<Transform>("TargetObject");
					if(targetObject != null)
					{
						Ingredient ingredient = targetObject.GetComponent<Ingredient>();
						if(ingredient != null && ingredient.stanag != null && Vector3.Distance(ingredient.stanag.transform.position, npcControllerStealIngredient.transform.position) <= mallConfig.MinDistancePlayIndicationTutorial)
						{
							if(ingredient.stanag.transform.localPosition.x < 0)
							{
								TutorialManager.Instance.PlayTutorial(tutorialID.Tuto_Mall_GEN_195);
							}
							else
							{
								TutorialManager.Instance.PlayTutorial(tutorialID.Tuto_Mall_GEN_162);
							}

							npcControllerStealIngredient = null;
						}
					}
				}
			}
		}
	
		private void OnStartStealingIngredient()
		{
			// Records the stealing NPC so IndicationTutorial can watch it; a finished steal clears
			// it again.
			npcControllerStealIngredient = BTAction_Mall.npcControllerStealIngredient;
		}

		private void OnStealIngredient(IngredientsIDs _ingredientID)
		{
			npcControllerStealIngredient = null;
		}

		/// <summary>
		/// Returns the first ingredient that has a stanag, or null when none has.
		/// </summary>
		public Ingredient GetIngredientFromStanag()
		{
			for(int i = 0; i < ingredientsForRabbids.Count; i++)
			{
				if(ingredientsForRabbids[i].stanag != null)
					return ingredientsForRabbids[i];
			}
			return null;
		}

		public Ingredient GetIngredientFromChameleon()
		{
			// Reads the player's previous tool; null is returned when it is not a chameleon gun or
			// has no munition loaded.
			itemChameleonGun itemChameleonGun = GVRHalfHand.Instance.m_oldTool.GetComponent<itemChameleonGun>();
			if(itemChameleonGun != null)
			{
				if(itemChameleonGun.HasMunition)
					return itemChameleonGun.CurrentMunition.GetComponent<Ingredient>();
				else
					return null;
			}
			return null;
		}

		public int GetIndexNPCController(NPC_Controller _npcController)
		{
			for(int i = 0; i < npcControllers.Length; i++)
			{
				if(npcControllers[i] == _npcController)
				{
					return i;
				}
			}
			// An NPC that is not in the array gets 0, so it shares rabbid 0's flame slot.
			return 0;
		}

		private void OnEatIngredient(IngredientsIDs _ingredientID)
		{
			ingredientsForRabbids.Remove(ingredientsForRabbids.Find((x) => {return x.details.ingredientId == _ingredientID;}));
		}

		private void OnChangeGameStatus(GameStatus _gameStatus)
		{
			// Only victory stops every NPC and sets gameEnd; other statuses are ignored.
			if(_gameStatus == GameStatus.victory)
			{
				for(int i = 0; i < npcControllers.Length; i ++)
				{
					npcControllers[i].StopMoving();
				}
				gameEnd = true;
			}
		}

		private void OnChangeTeleportWaypoint(GameObject _teleportWayPoint)
		{
			// After a teleport, each inactive ingredient held by a stanag is moved to the position
			// of that stanag's m_FXRotate.
			for(int i = 0; i < ingredientsForRabbids.Count; i++)
			{
				if(!ingredientsForRabbids[i].gameObject.activeSelf)
				{
					if(ingredientsForRabbids[i].stanag != null)
					{
						ingredientsForRabbids[i].transform.position = ingredientsForRabbids[i].stanag.m_FXRotate.transform.position;
					}
				}
			}
		}

		public void PlayRabbidsFlame(NPC_Controller _npcController)
		{
			int index = GetIndexNPCController(_npcController);
			// The flame is taken from the pool under the empty-string key and initialised once per
			// slot. Later calls only re-enable it, and OnEnable then replays it.
			if(rabbidsFlames[index] == null)
			{
				rabbidsFlames[index] = ((RabbidsFlame)itemChameleonGun.poolManager.GetObjectOfType(typeof(RabbidsFlame), string.Empty)).Init(_npcController);
			}
			rabbidsFlames[index].enabled = true;
		}

		public void PlaySentencePlungersNotOnRabbids()
		{
			// Cooldown gate: with a delay of 10, a second call within the next 10 seconds of
			// Update ticks does nothing.
			if(delaySentencePlungersNotOnRabbids <= 0)
			{
				TutorialManager.Instance.PlayTutorial(tutorialID.Tuto_Mall_GEN_204);
				delaySentencePlungersNotOnRabbids = mallConfig.DelaySentencePlungersNotOnRabbids;
			}
		}
	}
}
