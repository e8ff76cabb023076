/*
 * Pairs a teleport waypoint object with the position where the checklist is placed.
 */
using UnityEngine;
using System;

namespace MallMiniGame
{
    [Serializable]
    public class IngredientsListPosition
    {
        [SerializeField]
        public GameObject teleportWaypoint = null;
        [SerializeField]
        public Vector3 checklistPosition = Vector3.zero;
    }
}
