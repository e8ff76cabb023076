/*
 * A pooled missile that flies straight ahead at the projectile's moveSpeed while rolling about its
 * own axis. Shoot aims it at the reticle when the reticle is shown, detaches it, starts movement
 * and the repool timer, and reparents the trail effect. On any collision it sends a SodaWatermelon
 * hit to a struck ingredient's NPC or to a struck NPC, calls CallDeflagrationArea with the
 * explosion radius, plays a pooled soda explosion and repools.
 */
using UnityEngine;

namespace MallMiniGame
{
    public class Missile : BaseProjectile
    {
        public ParticleSystem trailParticleSystem;

        public Transform trailParticleSystemParent;

        float speed;

        public override ChameleonAnimation.ChameleonAnimationData GetShootAnimation(ChameleonAnimation _animation)
        {
            return _animation.bigShootAnimation;
        }

        protected override void OnCollisionEnter(Collision _other)
        {
            Ingredient _ingredient;

            if (StaticMethods.HasComponent<Ingredient>(_other.gameObject, out _ingredient))
            {
                if (_ingredient.npcController != null)
                {
                    _ingredient.npcController.SendEvent(new HitEvent(HitEvent.HitType.SodaWatermelon, true));
                }
            }

            NPC_Controller rabbid = _other.transform.GetComponent<NPC_Controller>();
            if (rabbid != null)
            {
                rabbid.SendEvent(new HitEvent(HitEvent.HitType.SodaWatermelon, true));
            }

            CallDeflagrationArea(transform.position, 0.01f, projectileDetails.explosionRadius);

            GenericFXController _sodaExplosion = (GenericFXController)itemChameleonGun.poolManager.GetObjectOfType(typeof(GenericFXController), GenericFXType.SodaExplosion.ToString());
            _sodaExplosion.PlayAtPosition(transform.position);

            RepoolObject();
        }

        public override void Shoot()
        {
            base.Shoot();
            if (RaycastManager.Instance.m_reticleDisplay.gameObject.activeSelf)
            {
                // Aims only while the reticle is shown; otherwise the spawn rotation is kept.
                transform.LookAt(RaycastManager.Instance.m_reticleDisplay.transform);
            }



            PlayWwiseSFX(gameObject);

            speed = projectileDetails.moveSpeed;

            // Detached so that later movement happens in world space, not relative to the parent.
            transform.SetParent(null);

            rBody.isKinematic = false;
            rBody.useGravity = false;

            trailParticleSystem.Play();

            StartCoroutine(moveRoutine());

            StartCoroutine(waitToRepoolObject());


            trailParticleSystem.transform.SetParent(trailParticleSystemParent);
            trailParticleSystem.transform.localPosition = Vector3.zero;
            // The trail sits under trailParticleSystemParent at its local origin, so it follows
            // that transform.
            trailParticleSystem.transform.localRotation = Quaternion.identity;
        }

        public override void RepoolObject()
        {
            // The trail is detached before stopping, so its emitted particles stay where they are
            // while the missile is pooled; Stop only halts emission.
            trailParticleSystem.transform.SetParent(null);
            trailParticleSystem.Stop();

            // Ends moveRoutine and the waitToRepoolObject coroutine.
            StopAllCoroutines();
            itemChameleonGun.poolManager.AddObjectInPool(typeof(Missile), projectileDetails.projectileId.ToString(), this);
            base.RepoolObject();
        }

        System.Collections.IEnumerator moveRoutine()
        {
            while (true)
            {
                yield return null;

                // Translate works in local space, so the missile flies along its current forward.
                // The roll in the next line turns about that same axis and does not change the
                // heading.
                transform.Translate(Vector3.forward * speed * Time.deltaTime);

                transform.Rotate(Vector3.forward * projectileDetails.zRotation * Time.deltaTime);
            }
        }
    }

}
