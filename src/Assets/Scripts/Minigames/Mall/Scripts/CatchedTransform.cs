/*
 * Holds an object while it is caught. The constructor moves it to the CatchBychameleon layer,
 * detaches it unless it is a BaseProjectile, leaves its rigidbody kinematic and announces a
 * GrabEvent. Update is then called each frame with the catch point to keep the object on it, and
 * SetInitLayer restores the original layer on release.
 */
using UnityEngine;

namespace MallMiniGame
{
    public class CatchedTransform
    {
        public Transform transform;
        private Ingredient ingredient;
        private BaseProjectile baseProjectile;
        private Rigidbody objectBody;
        private POI_Toy_Hand poiToyHand;

        /// <summary>
        /// When false, Update leaves the object where it is.
        /// </summary>
        public bool canBeUpdated;

        public CatchedTransform(Transform _transform, GameObject _eventSender, bool _canBeUpdated)
        {
            // transform must be set first, because the gameObject property used below reads it.
            this.transform = _transform;
            this.objectBody = _transform.GetComponent<Rigidbody>();
            this.poiToyHand = _transform.GetComponent<POI_Toy_Hand>();

            // The centre of mass is recomputed while the body is briefly non-kinematic, and the
            // body is left kinematic so physics does not move it while it is held.
            if (objectBody != null)
            {
                objectBody.isKinematic = false;
                objectBody.ResetCenterOfMass();
                objectBody.isKinematic = true;
            }

            // Saved before the layer change so that SetInitLayer can restore it.
            this.initLayer = _transform.gameObject.layer;
            gameObject.HasComponent(out ingredient);

            _transform.gameObject.layer = (int)Constant.Layer.CatchBychameleon;

            // Projectiles keep their parent; anything else is moved to the scene root.
            if (!gameObject.HasComponent(out baseProjectile))
            {
                transform.SetParent(null);
            }

            this.canBeUpdated = _canBeUpdated;

            // The same grab event goes to the object's own event system, if it has one, and to the
            // global EventManager.
            GrabEvent _grabEvent = new GrabEvent(_eventSender, _transform.gameObject, true);
            GameplayEventSystem tagEventSystem = _transform.GetComponent<GameplayEventSystem>();

            if (tagEventSystem)
                tagEventSystem.SendEvent(_grabEvent);

            EventManager.Instance.SendEvent(_grabEvent);
        }

        public GameObject gameObject { get { return transform == null ? null : transform.gameObject; } }
        public int initLayer { get; private set; }

        public void Update(Transform _catchPosition)
        {
            if (!canBeUpdated)
                return;

            // Ingredients place themselves; every other object is posed here.
            if (ingredient != null)
            {
                ingredient.UpdateIngredient(_catchPosition.position, _catchPosition.rotation);
            }
            else if (poiToyHand != null)
            {
                transform.position = _catchPosition.position;

                //  Bug : l'objet est grande et plus rien ne fonctionne si le rigidbody n'est pas horizontal.
                Vector3 _lastEulerAngle = _catchPosition.localEulerAngles;
                // The catch point's local angles are set to (0, 90, 90) only long enough to copy
                // its world rotation, then restored. The hand takes that fixed orientation without
                // the catch point keeping it.
                _catchPosition.localEulerAngles = new Vector3(0, 90, 90);
                transform.rotation = _catchPosition.rotation;
                _catchPosition.localEulerAngles = _lastEulerAngle;
            }
            else
            {

                if(objectBody != null)
                {
                    // Offsets by the centre of mass so that it, not the pivot, sits on the catch
                    // point. With the catch at (0, 1, 0) and the centre of mass 0.2 above the
                    // pivot, the pivot goes to (0, 0.8, 0).
                    transform.position = _catchPosition.position - (objectBody.worldCenterOfMass - transform.position);
                }
                else
                {
                    transform.position = _catchPosition.position;
                }

                transform.rotation = _catchPosition.rotation;
            }
        }

        public void SetInitLayer()
        {
            // The layer is restored only if the object is still on the catch layer, so a layer set
            // elsewhere in the meantime is kept; a destroyed object is skipped.
            if (gameObject != null && gameObject.layer == (int)Constant.Layer.CatchBychameleon)
            {
                gameObject.layer = initLayer;
            }
        }

        public void DisablePhysics()
        {
            Rigidbody _body = transform.GetComponent<Rigidbody>();

            if (_body != null)
            {
                _body.isKinematic = true;
            }
        }
    }
}
