/*
 * A pooled bullet that moves along its forward axis each frame until it hits something or its
 * timer ends, then returns to the pool. Init places and activates it and starts a movement
 * coroutine and a repool timer, keeping both handles so a collision can stop them. On collision it
 * forwards a hit to a struck ingredient's NPC or to a struck NPC and posts one of two Wwise sound
 * events before repooling.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MallMiniGame
{
    public class TommyGunProjectile : MonoBehaviour, IPoolableObject
    {
        [SerializeField]
        Rigidbody rBody;

        [HideInInspector]
        public uint wwiseObjectImpactID;

        Coroutine moveToRepoolCoroutine;
        Coroutine waitToRepoolCoroutine;

        [HideInInspector]
        public uint wwiseRabbidHitGenID;

        public void Init(Vector3 _position, Vector3 _rotation, float _speed, float _repoolAfter)
        {
            transform.position = _position;
            transform.rotation = Quaternion.Euler(_rotation);
            // Activated before the StartCoroutine calls below, which need an active object.
            gameObject.SetActive(true);

            rBody.isKinematic = false;

            moveToRepoolCoroutine = StartCoroutine(moveRoutine(_speed));
            waitToRepoolCoroutine = StartCoroutine(waitToRepool(_repoolAfter));
        }

        public void RepoolObject()
        {
            StopAllCoroutines();

            rBody.isKinematic = true;
            // Made kinematic first so physics cannot move it, then parked far below the scene
            // while pooled.
            transform.position = new Vector3(0, -10000, 0);

            // Pooled under an empty-string key, so all these bullets share one entry.
            itemChameleonGun.poolManager.AddObjectInPool(typeof(TommyGunProjectile), string.Empty, this);
            gameObject.SetActive(false);
        }

        /// <summary>
        /// The first step happens one frame after Init. The transform is moved directly, so the
        /// body is carried without any velocity.
        /// </summary>
        IEnumerator moveRoutine(float _speed)
        {
            while (true)
            {
                yield return null;

                transform.position += transform.forward * _speed * Time.deltaTime;
            }
        }

        IEnumerator waitToRepool(float _repoolAfter)
        {
            yield return Yielders.Get(_repoolAfter);
            RepoolObject();
        }

        protected virtual void OnCollisionEnter(Collision _collision)
        {
            Ingredient _ingredient;

            if (StaticMethods.HasComponent<Ingredient>(_collision.gameObject, out _ingredient))
            {
                if (_ingredient.npcController != null)
                {
                    _ingredient.npcController.SendEvent(new HitEvent(HitEvent.HitType.DefaultProjectile, false));
                }
            }

            NPC_Controller _rabbid = _collision.transform.GetComponent<NPC_Controller>();
            if (_rabbid != null)
            {
                // A Burst hit, stamped with the current time.
                _rabbid.SendEvent(new CornHitEvent(HitEvent.HitType.Burst, Time.time));

                // The rabbid-hit sound plays on the struck object; any other collision plays the
                // generic impact sound there instead.
                AkSoundEngine.PostEvent(wwiseRabbidHitGenID, _collision.gameObject);
            }
            else
            {
                AkSoundEngine.PostEvent(wwiseObjectImpactID, _collision.gameObject);
            }

            if (moveToRepoolCoroutine != null)
            {
                StopCoroutine(moveToRepoolCoroutine);
                moveToRepoolCoroutine = null;
            }

            if (waitToRepoolCoroutine != null)
            {
                StopCoroutine(waitToRepoolCoroutine);
                waitToRepoolCoroutine = null;
            }


            RepoolObject();
        }
    }
}
