/*
 * Asset holding the tuning values for one projectile kind, tagged with an ingredient ID whose name
 * also serves as the projectile's pool key.
 */
using UnityEngine;

namespace MallMiniGame
{
    [CreateAssetMenu(fileName = "Projectile", menuName = "MallMiniGame/Create Projectile")]
    public class ProjectileScriptableObject : ScriptableObject
    {
        [SerializeField]
        public IngredientsIDs projectileId;
        [SerializeField]
        public ProjectileType projectileType;
        /// <summary>
        /// Together with clipSize, sets the gap between TommyGun shots as shootDuration / clipSize.
        /// </summary>
        [SerializeField]
        public float shootDuration;
        [SerializeField]
        public float shootForce;
        [SerializeField]
        public ForceMode forceMode;
        [SerializeField]
        public float explosionRadius;
        [SerializeField]
        public float moveSpeed;
        /// <summary>
        /// The missile's roll speed, in degrees per second, around its forward axis.
        /// </summary>
        [SerializeField]
        public float zRotation;


        [SerializeField]
        public float throwGrenadeForce;
        /// <summary>
        /// Grenade clamps this to 0 to 90 degrees and uses it to blend its throw direction from
        /// forward to up.
        /// </summary>
        [SerializeField]
        public float throwAngle;

        [SerializeField]
        public float clipSize;
        [SerializeField]
        public float bulletSpeed;
    }
}
