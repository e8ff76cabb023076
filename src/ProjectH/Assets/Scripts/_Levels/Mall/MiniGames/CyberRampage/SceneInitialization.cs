/*
 * Picks the player's starting teleport waypoint when the scene wakes. Until the mall code is saved
 * as picked it is always the first listed waypoint. Afterwards a random waypoint is used, and its
 * index is shared with the ingredient spawner, the checklist and the point-of-interest controller.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
namespace MallMiniGame
{
    public class SceneInitialization : MonoBehaviour
    {
		[SerializeField]
		private GVRHalfHand gvrHalfHand;
		[SerializeField]
		private MallIngredientsSpawnController ingredientsSpawnController;
		[SerializeField]
		private ChecklistManager checklistManager;

        [SerializeField]
        private List<TeleportWaypoint> teleportWaypoints;

		private void Awake()
		{
            if (!SaveData.IsCodePicked(Levels.Mall))
            {
                gvrHalfHand.m_initTeleportWaypoint = teleportWaypoints[0];
                gvrHalfHand.m_initWaypoint = teleportWaypoints[0].gameObject;
            }
            else
            {
                // Integer Random.Range excludes its upper bound, so with four waypoints the index
                // is 0 to 3.
                int index = UnityEngine.Random.Range(0, teleportWaypoints.Count);

                gvrHalfHand.m_initTeleportWaypoint = teleportWaypoints[index];
                gvrHalfHand.m_initWaypoint = teleportWaypoints[index].gameObject;
                ingredientsSpawnController.activeTeleportWaypointIndex = index;
                checklistManager.activeTeleportWaypointIndex = index;

				//Initialize POI controller with our waypoint
				POIController.Instance.InitTeleportWayPoint(teleportWaypoints[index].gameObject);
            }
		}
    }	
}
