/*
 * Singleton that hands out points of interest for rabbids. It covers a roaming pool, chosen at
 * Awake by whether the mall code was picked, plus back-of-mall and eat-ingredient POIs tied to the
 * current teleport waypoint and end-game POIs. Awake starts the back-mall and eat sets at the
 * first array entries. Teleport events and InitTeleportWayPoint switch them to the sets whose
 * waypoint matches.
 */
namespace MallMiniGame
{
	using UnityEngine;

	public class POIController : Singleton<POIController>
	{
		[SerializeField]
		private RandomPOI randomRoamingPOIFirstVisit;

		[SerializeField]
		private RandomPOI randomRoamingPOI;

		[SerializeField]
		private TeleportPOIBackMall[] teleportsPOIBackMall;

		[SerializeField]
		private POI_EatIngredient[] poisEatIngredient;

		[SerializeField]
		private GameEndFirstVisit gameEndFirstVisit;

		private RandomPOI randomPOI;

		private TeleportPOIBackMall currentTeleportPOIBackMall;

		private POI_EatIngredient currentPoiEatIngredient;

		public override void Awake()
		{
			base.Awake();

			// Both arrays need at least one entry, or indexing 0 throws here.
			currentTeleportPOIBackMall = teleportsPOIBackMall[0];
			currentPoiEatIngredient = poisEatIngredient[0];
			// Chosen once per Awake, so picking the code later in the scene does not switch the
			// roaming pool.
			randomPOI = SaveData.IsCodePicked(Levels.Mall) ? randomRoamingPOI : randomRoamingPOIFirstVisit;
		}

		public void InitTeleportWayPoint(GameObject _teleportWayPoint)
		{
			OnChangeTeleportWaypoint(_teleportWayPoint);
		}

		void OnEnable()
		{
			itemTeleportGun.OnTeleportToWaypointEvent += OnChangeTeleportWaypoint;
		}

		void OnDisable()
		{
			itemTeleportGun.OnTeleportToWaypointEvent -= OnChangeTeleportWaypoint;
		}

		public POI_Mall GetRandomPOI()
		{
			return randomPOI.GetRandomFreePOI();
		}

		public void FreeRandomPOI(POI_Mall _poiMall)
		{
			randomPOI.FreePOI(_poiMall);
		}

		/// <summary>
		/// The index is the rabbid index, so each back-mall set needs one POI per rabbid.
		/// </summary>
		public POI_Mall GetPOIBackMallScene(int _index)
		{
			return currentTeleportPOIBackMall.GetFreePOIBackMallScene(_index);
		}

		public POI_Mall GetEatIngredientPOI()
		{
			return currentPoiEatIngredient;
		}

		public POI_Mall GetClosestGameEndFirstVisitPOI(Vector3 _rabbidPos, int _length)
		{
			return gameEndFirstVisit.GetClosestGameEndFirstVisitPOI(_rabbidPos, _length);
		}

		public bool GameEndFirstVisitContainsPoint(Vector3 _point)
		{
			return gameEndFirstVisit.ContainsPoint(_point);
		}

		public bool AllTeleportPOIAreDeactivated()
		{
			// True only when every back-mall set reports all of its POIs inactive; an empty array
			// gives true.
			for(int i = 0; i < teleportsPOIBackMall.Length; i++)
			{
				if(!teleportsPOIBackMall[i].AllTeleportPOIAreDeactivated())
				{
					return false;
				}
			}
			return true;
		}

		private void OnChangeTeleportWaypoint(GameObject _teleportWayPoint)
		{
			// The first matching set wins; when no set matches, the current one stays unchanged,
			// and the eat-ingredient lookup below follows the same rule.
			for(int i = 0; i < teleportsPOIBackMall.Length; i++)
			{
				if(teleportsPOIBackMall[i].IsEqual(_teleportWayPoint))
				{
					currentTeleportPOIBackMall = teleportsPOIBackMall[i];
					break;
				}
			}

			for(int i = 0; i < poisEatIngredient.Length; i++)
			{
				if(poisEatIngredient[i].IsEqual(_teleportWayPoint))
				{
					currentPoiEatIngredient = poisEatIngredient[i];
					break;
				}
			}
		}
	}
}
