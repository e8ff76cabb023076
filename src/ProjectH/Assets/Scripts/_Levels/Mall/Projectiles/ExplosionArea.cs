/*
 * Poolable explosion sphere. Init plays its sound, places it, and grows its uniform scale from the
 * start radius to the end radius over the given duration, repooling on the lerp's final step.
 * RepoolObject moves it far below the scene, returns it to the shared pool under an empty id and
 * hides it. Any NPC_Controller it collides with gets a watermelon-soda hit event.
 */
using UnityEngine;

namespace MallMiniGame
{
    public class ExplosionArea : MonoBehaviour, IPoolableObject
    {
        [HideInInspector]
        public uint wwiseWatermelonExplodeID;

        public void Init(Vector3 _position, float _startRadius , float _endRadius , float _duration)
        {
            AkSoundEngine.PostEvent(wwiseWatermelonExplodeID, gameObject);
            transform.position = _position;
            transform.localScale = new Vector3(_startRadius, _startRadius, _startRadius);
            gameObject.SetActive(true);

            StartCoroutine(StaticMethods.lerp(_startRadius, _endRadius, _duration, (intermVal, finish) =>
            {
                transform.localScale = new Vector3(intermVal, intermVal, intermVal);

                if (finish)
                {
                    RepoolObject();
                }
            }));
        }
        public void RepoolObject()
        {
            transform.position = new Vector3(0, -10000, 0);
            itemChameleonGun.poolManager.AddObjectInPool(typeof(ExplosionArea),string.Empty, this);
            gameObject.SetActive(false);
        }

        protected virtual void OnCollisionEnter(Collision _collision)
        {
            NPC_Controller rabbid = _collision.transform.GetComponent<NPC_Controller>();
            if (rabbid != null)
            {
                rabbid.SendEvent(new HitEvent(HitEvent.HitType.SodaWatermelon, true));
            }
        }
    }
}
