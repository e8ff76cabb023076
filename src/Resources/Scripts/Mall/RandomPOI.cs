/*
 * Pool of POIs split into free and occupied lists; taking one moves a random free POI to occupied,
 * and releasing moves it back.
 */
namespace MallMiniGame
{
	using UnityEngine;
	using System.Collections.Generic;

	public class RandomPOI : MonoBehaviour
	{
		[SerializeField]
		private POI_Mall[] pointsOfInterest;
		[SerializeField]
		private List<POI_Mall> freePointsOfInterest;
		[SerializeField]
		private List<POI_Mall> occupiedPointsOfInterest;

		void Awake()
		{
			freePointsOfInterest = new List<POI_Mall>(pointsOfInterest);
			occupiedPointsOfInterest = new List<POI_Mall>();
		}

		public POI_Mall GetRandomFreePOI()
		{
			// The integer Random.Range excludes its upper bound, giving indices 0 to Count - 1.
			// With no free POI left, the indexing throws.
			POI_Mall poiMall = freePointsOfInterest[Random.Range(0, freePointsOfInterest.Count)];
			freePointsOfInterest.Remove(poiMall);
			occupiedPointsOfInterest.Add(poiMall);
			return poiMall;
		}

		public void FreePOI(POI_Mall _poiMall)
		{
			occupiedPointsOfInterest.Remove(_poiMall);
			freePointsOfInterest.Add(_poiMall);
		}
	}
}
