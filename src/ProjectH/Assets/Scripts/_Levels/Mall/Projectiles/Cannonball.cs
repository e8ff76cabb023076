/*
 * Cannonball projectile. Shoot detaches it, makes its body dynamic and pushes it forward with the
 * configured force and mode. After five seconds it repools and returns itself to the shared pool
 * under its projectile id.
 */
using UnityEngine;

namespace MallMiniGame
{
    public class Cannonball : BaseProjectile
    {
        public override void Shoot()
        {
            base.Shoot();
            PlayWwiseSFX(gameObject);
     
            Vector3 force = transform.forward * projectileDetails.shootForce;

            transform.SetParent(null);
            rBody.isKinematic = false;
            rBody.AddForce(force, projectileDetails.forceMode);
            StartCoroutine(waitToRepoolObject());
        }

        public override void RepoolObject()
        {
            base.RepoolObject();

            itemChameleonGun.poolManager.AddObjectInPool(typeof(Cannonball), projectileDetails.projectileId.ToString(), this);
        }
    }
}
