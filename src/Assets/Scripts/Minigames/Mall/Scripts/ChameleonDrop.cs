/*
 * Releases whatever the chameleon gun holds. Drop decides how the object leaves: a projectile is
 * kept in storedProjectile, an ingredient is shot with zero values, and any other rigidbody is
 * made non-kinematic with its velocities zeroed. Execute then restores the object's layer, clears
 * the gun's munition, goes back to idle only when no projectile is stored, removes an ingredient's
 * link to the gun, and returns the released object.
 */
using UnityEngine;

namespace MallMiniGame
{
    [RequireComponent(typeof(itemChameleonGun))]
    public class ChameleonDrop : MonoBehaviour
    {
        private itemChameleonGun chameleonGun;
        public BaseProjectile storedProjectile { get; set; }

        private void Awake()
        {
            chameleonGun = GetComponent<itemChameleonGun>();
        }

        public GameObject Execute()
        {
            //  Drop
            GameObject _drop = chameleonGun.currentMunition.gameObject;

            // Execute reads currentMunition without a null check; Drop checks HasMunition before
            // calling it.
            chameleonGun.currentMunition.SetInitLayer();
            chameleonGun.currentMunition = null;

            // A stored projectile keeps the current animation playing.
            if (storedProjectile == null)
            {
                chameleonGun.anim.CrossFade(chameleonGun.anim.idleAnimation, 0.3f);
            }

            //  If the drop was an ingredient remove the chameleon gun to avoid null access
            Ingredient _ingredient;
            if (_drop.HasComponent(out _ingredient))
            {
                _ingredient.chameleonGun = null;
            }

            return _drop;
        }

        public void Drop()
        {
            // Cleared first, so an empty gun or a non-projectile drop leaves nothing stored.
            storedProjectile = null;

            if (!chameleonGun.HasMunition)
                return;

            BaseProjectile _projectile;
            if (chameleonGun.CurrentMunition.HasComponent(out _projectile))
            {
                storedProjectile = _projectile;
            }
            else
            {
                //  If the drop is an ingredient 
                Ingredient _ingredient;
                if (chameleonGun.CurrentMunition.HasComponent(out _ingredient))
                {
                    _ingredient.Shoot(_ingredient.transform.forward, 0, 0);
                }
                else
                {
                    Rigidbody _piBody = chameleonGun.CurrentMunition.GetComponent<Rigidbody>();

                    if (_piBody != null)
                    {
                        _piBody.isKinematic = false;
                        _piBody.velocity = _piBody.angularVelocity = Vector3.zero;
                        _piBody.AddForce(chameleonGun.transform.forward * 0);
                    }
                }
            }


            Execute();
        }
    }
}
