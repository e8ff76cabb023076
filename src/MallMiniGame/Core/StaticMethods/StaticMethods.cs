/*
 * Shared coroutine and geometry helpers. The delay coroutines wait and then hand their arguments
 * to a callback. The lerp and Bezier coroutines report an interpolated value each frame with a
 * false flag and end with one call that passes the exact end value and true. The move coroutines
 * step a transform toward a target and then signal completion, and PolyContainsPoint tests a point
 * against a polygon on the XZ plane. Each coroutine here has to be run through a MonoBehaviour's
 * StartCoroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MallMiniGame
{
    public static class StaticMethods
    {
        public static IEnumerator waitToPopulateSpawnPoint(float _duration, IngredientSpawnPoint _spawnPoint, System.Action<IngredientSpawnPoint> _callback)
        {
            yield return Yielders.Get(_duration);

            // Fire skips the call when no callback was given.
            _callback.Fire(_spawnPoint);
        }

        public static IEnumerator waitToPopulateSpawnPoint(float _duration, Ingredient _ingredient, IngredientSpawnPoint _spawnPoint, System.Action<Ingredient, IngredientSpawnPoint> _callback)
        {
            yield return Yielders.Get(_duration);

            _callback.Fire(_ingredient, _spawnPoint);
        }

        public static IEnumerator lerp(float from, float to, float duration, System.Action<float, bool> onUpdate)
        {
            // Waits one frame before the first update.
            yield return null;
            float val = from;
            float ratio = 0.0f;
            while (ratio < 1.0f)
            {
                // The value is taken before ratio advances, so the first call reports from. With
                // duration 0.5 and steady 0.1-second frames, the calls report ratios 0, 0.2, 0.4,
                // 0.6 and 0.8, then the final call reports to. A zero duration makes the step
                // infinite, so one update with from is followed by the final call.
                val = Mathf.Lerp(from, to, ratio);
                ratio += Time.deltaTime / duration;

                onUpdate.Fire(val, false);

                yield return null;
            }

            onUpdate.Fire(to, true);
        }

        public static IEnumerator lerpVector3(Vector3 from, Vector3 to, float duration, System.Action<Vector3, bool> onUpdate)
        {
            yield return null;
            Vector3 val = from;
            float ratio = 0.0f;
            while (ratio < 1.0f)
            {
                val = Vector3.Lerp(from, to, ratio);
                ratio += Time.deltaTime / duration;

                onUpdate.Fire(val, false);

                yield return null;
            }

            onUpdate.Fire(to, true);
        }

        public static IEnumerator moveTowardsTransform(Transform currentTransform, Transform targetTransform, float speed, System.Action onCompletion)
        {
            yield return null;
            // Ends within 0.01 units of the target, so speed must be positive for the loop to
            // finish. The target's position is read again each frame, so a moving target is
            // followed.
            while (Vector3.Distance(currentTransform.position, targetTransform.position) > 0.01f)
            {
                currentTransform.position = Vector3.MoveTowards(currentTransform.position, targetTransform.position, speed * Time.deltaTime);
                yield return null;
            }

            onCompletion.Fire();
        }

        public static IEnumerator moveTowardsPoint(Transform currentTransform, Vector3 targetPoint, float speed, System.Action onCompletion)
        {
            yield return null;
            while (Vector3.Distance(currentTransform.position, targetPoint) > 0.01f)
            {
                currentTransform.position = Vector3.MoveTowards(currentTransform.position, targetPoint, speed * Time.deltaTime);
                yield return null;
            }

            onCompletion.Fire();
        }

        public static IEnumerator moveLinearBezier(float startPoint, Vector3 from, Vector3 to, float duration, System.Action<Vector3, bool> onUpdate)
        {
            // startPoint sets the starting ratio, so a move can resume partway. Unlike
            // lerpVector3, there is no initial one-frame wait.
            Vector3 val = from;
            float ratio = startPoint;
            while (ratio < 1.0f)
            {
                val = (1 - ratio) * from + ratio * to;
                ratio += Time.deltaTime / duration;

                onUpdate.Fire(val, false);

                yield return null;
            }

            onUpdate.Fire(to, true);
        }

        public static IEnumerator moveQuadricBezier(float startPoint, Vector3 from, Vector3 to, Vector3 control, float duration, System.Action<Vector3, bool, float> onUpdate)
        {
            Vector3 val = from;
            float ratio = startPoint;
            while (ratio < 1.0f)
            {
                // A quadratic Bezier built as a blend of two linear blends. At ratio 0.5, with
                // from (0,0,0), control (0,2,0) and to (2,0,0), it gives (0.5,1,0).
                val = (1 - ratio) * ((1 - ratio) * from + ratio * control) + ratio * ((1 - ratio) * control + ratio * to);
                ratio += Time.deltaTime / duration;

                // The ratio passed has already advanced for the next frame, so it runs one step
                // ahead of the position reported with it.
                onUpdate.Fire(val, false, ratio);

                yield return null;
            }

            onUpdate.Fire(to, true, 1);
        }

        public static bool HasComponent<T>(this GameObject _gameObject, out T _component) where T : MonoBehaviour
        {
            _component = _gameObject.GetComponent<T>();
            return _component != null;
        }

        /// <summary>
        /// An even-odd ray test on the X and Z coordinates only; Y is ignored. j trails i and
        /// starts at the last point, so the first edge closes the polygon from the last point to
        /// the first.
        /// </summary>
        public static bool PolyContainsPoint(List<Transform> _polyPoints, Vector3 _point)
        {
            var j = _polyPoints.Count - 1;
            var inside = false;

            for (int i = 0; i < _polyPoints.Count; j = i++)
            {
                // The half-open z test counts an edge only when it spans point.z. This also keeps
                // the edge's two z values apart, so the division is defined. The flag toggles when
                // the edge crosses to the right of the point.
                if (((_polyPoints[i].position.z <= _point.z) && (_point.z < _polyPoints[j].position.z)) || ((_polyPoints[j].position.z <= _point.z) && (_point.z < _polyPoints[i].position.z)))
                    if (_point.x < (_polyPoints[j].position.x - _polyPoints[i].position.x) * (_point.z - _polyPoints[i].position.z) / (_polyPoints[j].position.z - _polyPoints[i].position.z) + _polyPoints[i].position.x)
                        inside = !inside;
            }
            // For the square (0,0),(2,0),(2,2),(0,2) in x,z and the point (1,1), only the edges at
            // x=2 and x=0 span z=1, and only x=2 lies to the right, so one toggle gives true.
            // Fewer than three points always give false: an empty list skips the loop, one point
            // has no spanning edge, and two points toggle twice on the same edge.
            return inside;
        }
    }
}
