/*
 * A pooled flame projectile. Shoot lets physics move the rigidbody without gravity, plays the
 * attached flame particles and starts a coroutine that polls every frame until that particle
 * system is no longer alive. It then returns itself to the pool under its projectile ID, so a shot
 * lasts as long as its particles do.
 */
using UnityEngine;
using System.Collections;

namespace MallMiniGame
{
    public class FlameThrower : BaseProjectile
    {

        public ParticleSystem attachedFlame;

        public override ChameleonAnimation.ChameleonAnimationData GetShootAnimation(ChameleonAnimation _animation)
        {
            return _animation.cornShootAnimation;
        }

        public ParticleSystem attachedSmoke;



        public override void Shoot()
        {


            base.Shoot();
            PlayWwiseSFX(this.gameObject);

            // Non-kinematic so physics moves the body; gravity is off so it does not drop.
            rBody.isKinematic = false;
            rBody.useGravity = false;

            attachedFlame.Play();

            StartCoroutine(checkStatus());
        }

        public override void RepoolObject()
        {
            // Returned to the pool keyed by its type and the projectile ID's enum name.
            itemChameleonGun.poolManager.AddObjectInPool(typeof(FlameThrower), projectileDetails.projectileId.ToString(), this);
            base.RepoolObject();
        }


        private IEnumerator checkStatus()
        {
            // IsAlive stays true while any particle, including those of child systems, remains.
            while (attachedFlame.IsAlive()) //filtering through particle lifetime
            {
                yield return null;
            }
            RepoolObject();
        }
    }
}
