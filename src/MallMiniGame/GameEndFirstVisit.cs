/*
 * Picks an end-of-game point of interest for a rabbid and tests whether a point lies inside the
 * polygon given by polyPoints.
 */
using System.Collections.Generic;
using UnityEngine;


namespace MallMiniGame
{
    public class GameEndFirstVisit : MonoBehaviour
    {
        [SerializeField]
        private POI_MallGameEnd[] pointsOfInterest;
        [SerializeField]
        private List<Transform> polyPoints;

        /// <summary>
        /// Searches the first _length entries; a free POI (no m_npcController) replaces an occupied
        /// result, and among free ones the closest wins. If all are occupied, entry 0 is returned,
        /// occupied or not.
        /// </summary>
        public POI_MallGameEnd GetClosestGameEndFirstVisitPOI(Vector3 _rabbidPos, int _length)
        {
            POI_MallGameEnd result = pointsOfInterest[0];

            for (int i = 1; i < _length && i < pointsOfInterest.Length; i++)
            {
                if (pointsOfInterest[i].m_npcController == null)
                {
                    if (result.m_npcController != null)
                        result = pointsOfInterest[i];
                    else if (Vector3.Distance(result.transform.position, _rabbidPos) > Vector3.Distance(pointsOfInterest[i].transform.position, _rabbidPos))
                        result = pointsOfInterest[i];
                }
            }

            return result;
        }

        public bool ContainsPoint(Vector3 _point)
        {
            return StaticMethods.PolyContainsPoint(polyPoints, _point);
        }
    }
}
