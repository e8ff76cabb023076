/*
 * Fires whatever the chameleon gun holds and tracks whether a shot is still in progress. Execute
 * takes one of three paths, depending on what the held object carries. A projectile runs its own
 * shot and keeps isShooting true until its duration ends, while an ingredient or any other object
 * is flung with physics and ends the shot at once. The held object is then released from the gun
 * and remembered. StopShooting, reached from the timer or from the throw animation event, can then
 * announce the release and return the gun to idle.
 */
using System.Collections;
using UnityEngine;

namespace MallMiniGame
{
    [RequireComponent(typeof(itemChameleonGun))]
    public class ChameleonShoot : MonoBehaviour
    {
        [SerializeField]
        private float shootDefaultForce = 0;
        [SerializeField]
        private float shootIngredientForce = 0;
        [SerializeField]
        private float torqueIngredientForce = 0;
        [SerializeField]
        private ChameleonMaterialController materialController = null;

        private itemChameleonGun chameleonGun;
        private GameObject shootedMunition;

        public bool isShooting
        {
            get;
            private set;
        }

        private void OnEnable()
        {
            // The subscription is added in OnEnable and removed in OnDisable, so the throw
            // animation event calls StopShooting only while this component is enabled.
            // chameleonGun is already set by Awake, which runs before OnEnable.
            chameleonGun.anim.throwObjectEvent.action += StopShooting;
        }

        private void OnDisable()
        {
            chameleonGun.anim.throwObjectEvent.action -= StopShooting;
        }

        private void Awake()
        {
            chameleonGun = GetComponent<itemChameleonGun>();
        }

        private void Start()
        {
            EventManager.Instance.RegisterListener<GrabEvent>(OnGrabChameleon);
        }

        private void OnDestroy()
        {
            EventManager.Instance.UnregisterListener<GrabEvent>(OnGrabChameleon);
        }

        public void Execute()
        {
            isShooting = true;

            if (StaticMethods.HasComponent(chameleonGun.CurrentMunition, out BaseProjectile projectile))
            {
                projectile.Shoot();
                chameleonGun.anim.Play(projectile.GetShootAnimation(chameleonGun.anim));
                StartCoroutine(StopShootingIn(projectile.GetShootDuration));
            }
            else if (StaticMethods.HasComponent<Ingredient>(chameleonGun.CurrentMunition, out Ingredient ingredient))
            {
                // Ingredients are pushed along their own negative forward axis, with a torque, and
                // not along the gun's forward.
                ingredient.Shoot(-1 * ingredient.transform.forward, shootIngredientForce, torqueIngredientForce);
                chameleonGun.anim.Play(chameleonGun.anim.throwObjectAnimation);
                chameleonGun.PlayThrowObject();
                isShooting = false;
                // This check keeps at most one ChameleonObjectThrownFX on an object that is thrown
                // more than once.
                if (ingredient.gameObject.GetComponent<ChameleonObjectThrownFX>() == null)
                {
                    ingredient.gameObject.AddComponent<ChameleonObjectThrownFX>();   
                }
            }
            else
            {
                chameleonGun.anim.Play(chameleonGun.anim.throwObjectAnimation);
                Rigidbody r = chameleonGun.CurrentMunition.GetComponent<Rigidbody>();
                if (r != null)
                {
                    r.isKinematic = false;
                    // Clearing both velocities before AddForce makes each throw start from rest,
                    // so the result depends only on shootDefaultForce along the gun's forward.
                    r.velocity = r.angularVelocity = Vector3.zero;
                    r.AddForce(chameleonGun.transform.forward * shootDefaultForce);
                }
                chameleonGun.PlayThrowObject();
                isShooting = false;
                if (chameleonGun.CurrentMunition.gameObject.GetComponent<ChameleonObjectThrownFX>() == null)
                {
                    chameleonGun.CurrentMunition.gameObject.AddComponent<ChameleonObjectThrownFX>();   
                }
            }

            // Both reads happen before currentMunition is cleared two lines below. The layer is
            // restored two frames later, not at once.
            StartCoroutine(SetInitLayerIn(chameleonGun.CurrentMunition, chameleonGun.currentMunition.initLayer));
            shootedMunition = chameleonGun.CurrentMunition;
            chameleonGun.currentMunition = null;
        }

        private IEnumerator SetInitLayerIn(GameObject _object, int _initLayer)
        {
            yield return Yielders.GetFrame(2);
            // The layer is restored only if the object still exists and still has the catch layer,
            // so a layer set elsewhere during those two frames is left alone.
            if (_object != null && _object.layer == (int)Constant.Layer.CatchBychameleon)
            {
                _object.layer = _initLayer;
            }
        }

        private IEnumerator StopShootingIn(float _time)
        {
            yield return Yielders.Get(_time);
            StopShooting();
        }

        private void StopShooting()
        {
            isShooting = false;
            if (shootedMunition != null)
            {
                // The release event names the player's hand as the shooter when a player holds the
                // gun, and this chameleon otherwise.
                GameObject shooter = GVRHalfHand.Instance.gameObject;
                if (!chameleonGun.m_userIsPlayer)
                {
                    shooter = gameObject;
                }
                // The event goes to the object's own event system, if it has one, and to the
                // global EventManager. The false flag marks a release, matching the m_take test in
                // OnGrabChameleon.
                GrabEvent grabEvent = new GrabEvent(shooter, shootedMunition, false);
                GameplayEventSystem gameplayEventSystem = shootedMunition.GetComponent<GameplayEventSystem>();
                if (gameplayEventSystem)
                {
                    gameplayEventSystem.SendEvent(grabEvent);
                }
                EventManager.Instance.SendEvent(grabEvent);
            }
            chameleonGun.anim.CrossFade(chameleonGun.anim.idleAnimation, 0.3f);
            materialController.ReturnToNormal();
        }
        
        private void OnGrabChameleon(GameplayEvent _event)
        {
            var grabEvent = (GrabEvent)_event;
            
            // Reacts only when this chameleon itself is taken. The null-conditional lets a null
            // event fall through.
            if (grabEvent?.m_take == true && grabEvent.m_grabbedObj == gameObject)
            {
                isShooting = false;
                chameleonGun.anim.Play(chameleonGun.anim.idleAnimation);
            }
        }
    }
}
