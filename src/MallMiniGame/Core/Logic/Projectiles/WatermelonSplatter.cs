/*
 * A pooled splash effect. Shoot moves it to a point and plays two particle systems, and a
 * coroutine polls every tenth of a second until the splatter system dies. It then waits another
 * 0.2 seconds, parks and deactivates the object and returns it to the pool.
 */
using UnityEngine;

namespace MallMiniGame
{
    public class WatermelonSplatter : MonoBehaviour, IPoolableObject
    {
        public ParticleSystem splatterParticleSystem;
        public ParticleSystem piecesParticleSystem;

        public void Shoot(Vector3 _position)
        {
            // Activated first, because StartCoroutine below needs an active object.
            gameObject.SetActive(true);
            transform.position = _position;

            splatterParticleSystem.Play();
            piecesParticleSystem.Play();
            StartCoroutine(checkStatus());
        }

        public void RepoolObject()
        {
            transform.position = new Vector3(0, -10000, 0);

            itemChameleonGun.poolManager.AddObjectInPool(typeof(WatermelonSplatter), string.Empty, this);
            gameObject.SetActive(false);
        }

        System.Collections.IEnumerator checkStatus()
        {
            // Only the splatter system is polled; the pieces system is not checked.
            while (splatterParticleSystem.IsAlive())
            {
                yield return Yielders.Get(0.1f);
            }

            yield return Yielders.Get(0.2f);

            RepoolObject();
        }
    }
}
