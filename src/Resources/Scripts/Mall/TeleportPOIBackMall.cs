/*
 * Pairs a teleport waypoint object with back-of-mall POIs indexed by rabbid, and reports whether
 * all of those POIs are inactive.
 */
namespace MallMiniGame
{
	using UnityEngine;

	public class TeleportPOIBackMall : MonoBehaviour
	{
		[SerializeField]
		private GameObject teleportWaypoint;
		[SerializeField]
		private POI_MallBack[] pointsOfInterest;

		public bool IsEqual(GameObject _teleportWaypoint)
		{
			return teleportWaypoint == _teleportWaypoint;
		}

		public POI_MallBack GetFreePOIBackMallScene(int _index)
		{
			// Picked by index only; nothing is marked as taken.
			return pointsOfInterest[_index];
		}

		public bool AllTeleportPOIAreDeactivated()
		{
			for(int i = 0; i < pointsOfInterest.Length; i++)
			{
				if(pointsOfInterest[i].gameObject.activeSelf)
				{
					return false;
				}
			}
			return true;
		}
	}
}
