/*
 * A pooled thrown projectile. Shoot pushes it once with a force whose direction is set by
 * throwAngle. On its first collision it sends a SodaWatermelon hit to a struck ingredient's NPC or
 * to a struck NPC, calls CallDeflagrationArea with the explosion radius, plays a pooled watermelon
 * splatter and a pooled watermelon explosion at its position, and repools.
 */
using UnityEngine;
using DG.Tweening;

namespace MallMiniGame
{
    public class Grenade : BaseProjectile
    {
        Vector3 startPoint, endPoint, forward, sP, eP;
        float speed, heigth, t;
        RaycastHit hit;
        AnimationCurve curve;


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
            WatermelonSplatter _splatter = (WatermelonSplatter)itemChameleonGun.poolManager.GetObjectOfType(typeof(WatermelonSplatter), string.Empty);
            _splatter.Shoot(transform.position);
            GenericFXController _watermelonExplosion = (GenericFXController)itemChameleonGun.poolManager.GetObjectOfType(typeof(GenericFXController), GenericFXType.WatermelonExplosion.ToString());
            _watermelonExplosion.PlayAtPosition(transform.position);


            RepoolObject();
        }


        public override void Shoot()
        {
            base.Shoot();
            PlayWwiseSFX(gameObject);
            // throwAngle is clamped to 0 to 90 degrees and mapped to 0 to 1: 0 throws along
            // forward, 90 along up, and 45 gives 0.5.
            float realAngle = Mathf.Clamp(projectileDetails.throwAngle, 0, 90) / 90;
            // Blending two perpendicular unit vectors at 0.5 gives a vector about 0.71 long, so a
            // 45-degree throw pushes with about 71% of throwGrenadeForce.
            Vector3 directionForce = Vector3.Lerp(transform.forward, transform.up, realAngle) * projectileDetails.throwGrenadeForce;
            gameObject.transform.SetParent(null);

            rBody.isKinematic = false;
            // Gravity is left as it is, so the arc follows the rigidbody's own gravity setting.
            rBody.AddForce(directionForce, projectileDetails.forceMode);

            StartCoroutine(waitToRepoolObject());
        }


        public override void RepoolObject()
        {
            // Stops the waitToRepoolObject coroutine started in Shoot.
            StopAllCoroutines();
            itemChameleonGun.poolManager.AddObjectInPool(typeof(Grenade), projectileDetails.projectileId.ToString(), this);
            base.RepoolObject();
        }
    }

}
