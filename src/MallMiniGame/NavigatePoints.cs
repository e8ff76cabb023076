/*
 * Moves a transform along fixed waypoints with a DOTween linear path and can draw the waypoints as
 * gizmos.
 */
using DG.Tweening;
using System.Linq;
using UnityEngine;

namespace MallMiniGame
{
    public class NavigatePoints : MonoBehaviour
    {
        [SerializeField]
        private Transform[] points;
        [SerializeField]
        private float duration;

        [SerializeField]
        private bool showGizmos;

        /// <summary>
        /// Rebuilt on every access from the waypoints' current positions.
        /// </summary>
        private Vector3[] pointsV3 => points.Select(x => x.position).ToArray();

        /// <summary>
        /// Travels all waypoints over duration seconds, then calls _callback.
        /// </summary>
        public void Navigate(Transform _transform, TweenCallback _callback)
        {
            _transform.DOPath(pointsV3, duration, PathType.Linear, PathMode.Full3D).OnComplete(_callback);
        }

        private void OnDrawGizmos()
        {
            if (!showGizmos)
                return;

            Gizmos.color = Color.green;

            for (int i = 0; i < points.Length; i++)
            {
                Gizmos.DrawCube(points[i].position, Vector3.one * .1f);
            }
        }

    }
}
