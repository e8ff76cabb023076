/*
 * A pooled burst weapon. One Shoot fires clipSize pooled corn shots spread evenly over
 * shootDuration, each from this object's current position and rotation with its own sound, and
 * then repools itself. The isShooting flag blocks a new burst until the repool clears it.
 */
using System.Collections;
using UnityEngine;

namespace MallMiniGame
{
    public class TommyGun : BaseProjectile
    {

        [HideInInspector]
        public uint wwiseProjectileObjectImpactID;

        bool isShooting;

        [HideInInspector]
        public uint wwiseProjectileRabbidHitGenID;


        public override ChameleonAnimation.ChameleonAnimationData GetShootAnimation(ChameleonAnimation _animation)
        {
            return _animation.cornShootAnimation;
        }

        public override void Shoot()
        {
            if (isShooting)
                return;

            isShooting = true;

            base.Shoot();

            StartCoroutine(shootRoutine());
        }

        public override void RepoolObject()
        {
            isShooting = false;
            itemChameleonGun.poolManager.AddObjectInPool(typeof(TommyGun), projectileDetails.projectileId.ToString(), this);

            base.RepoolObject();
        }


        IEnumerator shootRoutine()
        {
            int _shootCounter = 0;
            // shootDuration 2 with clipSize 10 gives ten shots 0.2 seconds apart. clipSize is a
            // float, so 2.5 gives three shots, and 0 fires none and repools at once.
            float _waitBetweenShoots = projectileDetails.shootDuration / projectileDetails.clipSize;
            while (_shootCounter < projectileDetails.clipSize)
            {
                _shootCounter++;

                CornFx _cornFx = (CornFx)itemChameleonGun.poolManager.GetObjectOfType(typeof(CornFx), string.Empty);
                // A pooled CornFx gets the sound IDs only on its first use.
                if (!_cornFx.Initialized)
                {
                    _cornFx.Init(wwiseProjectileObjectImpactID, wwiseProjectileRabbidHitGenID);
                }

                _cornFx.Shoot(transform.position, transform.eulerAngles);

                PlayWwiseSFX(_cornFx.gameObject);

                yield return Yielders.Get(_waitBetweenShoots);
            }

            RepoolObject();
        }
    }
}
