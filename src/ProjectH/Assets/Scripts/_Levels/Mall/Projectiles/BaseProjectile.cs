/*
 * Base for poolable mall projectiles. Init caches the Rigidbody and Collider, stores the
 * projectile data, and parks the object hidden at its parent's local origin. Shoot shows the
 * object and enables its collider. RepoolObject detaches it, sends it far below the scene, makes
 * the body kinematic, disables the collider, stops coroutines and hides it. Subclasses do the
 * launch, and waitToRepoolObject repools the object five seconds later.
 */
using UnityEngine;
using System;
using System.Collections;

namespace MallMiniGame
{
    public class BaseProjectile : MonoBehaviour , IPoolableObject
    {
        public static event Action<Vector3, float, float> OnSpawnDeflagrationAreaEvent;
        /// <summary>
        /// Seconds a launched projectile lives before waitToRepoolObject repools it.
        /// </summary>
        protected const float waitToRepool = 5f;

        protected ProjectileScriptableObject projectileDetails;
        protected Rigidbody rBody;
        protected Collider mCollider;

        [HideInInspector]
        public uint wwiseSFXID;

        public void PlayWwiseSFX(GameObject _gameObject)
        {
            AkSoundEngine.PostEvent(wwiseSFXID, _gameObject);
        }

        public float GetShootDuration
        {
            get { return projectileDetails.shootDuration; }
        }

        public virtual ChameleonAnimation.ChameleonAnimationData GetShootAnimation(ChameleonAnimation _animation)
        {
            return _animation.throwObjectAnimation;
        }

        public virtual Transform Init(Transform _parent , ProjectileScriptableObject _projectile)
        {
            // The lookups run only on the first Init, so a reused object keeps them. Either may be
            // absent, and this class checks both for null before use.
            if (rBody == null)
            {
                rBody = GetComponent<Rigidbody>();
            }
            if (mCollider == null)
            {
                mCollider = GetComponent<Collider>();
            }

            projectileDetails = _projectile;
            transform.SetParent(_parent);
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            gameObject.SetActive(false);
            return transform;
        }

        public virtual void Shoot()
        {
            gameObject.SetActive(true);
            if (mCollider != null)
            {
                mCollider.enabled = true;
            }
        }

        public virtual void RepoolObject()
        {
            transform.SetParent(null);
            // Repooled objects wait 10000 units below the origin, hidden and non-colliding.
            transform.position = new Vector3( 0, -10000, 0);
            if (rBody != null)
            {
                rBody.isKinematic = true;
            }
            if (mCollider != null)
            {
                mCollider.enabled = false;
            }
            StopAllCoroutines();
            gameObject.SetActive(false);
        }

        public virtual void CallDeflagrationArea(Vector3 _pos, float _startRadius, float _endRadius)
        {
            OnSpawnDeflagrationAreaEvent.Fire(_pos, _startRadius, _endRadius);
        }


        protected virtual bool checkId()
        {
            return true;
        }

        protected virtual IEnumerator waitToRepoolObject()
        {
            yield return Yielders.Get(waitToRepool);
            RepoolObject();
        }

        protected virtual void OnCollisionEnter(Collision _collision)
        {
            NPC_Controller rabbid = _collision.transform.GetComponent<NPC_Controller>();
            if (rabbid != null)
            {
                // Only a collision with an object that has an NPC_Controller sends a hit event;
                // other collisions do nothing here.
                rabbid.SendEvent(new HitEvent(HitEvent.HitType.DefaultProjectile, true));
            }
        }

    }
}
