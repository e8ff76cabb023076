/*
 * Controls one pooled shelf ingredient through its life: Init or RepositionIngredient parks it
 * kinematic on a spawn point, and collisions or TakeHit knock it loose. The chameleon gun catches
 * and Shoots it, a rabbid NPC catches or eats it, and a stanag collects and releases it, with
 * static events announcing each change. Dropping, shooting, hits or MoveOffscreen start
 * waitToReposition, which later either detaches a checklist ingredient for re-placing or returns
 * any other ingredient to the pool. The holder references and isWaitingToBeRepositioned decide
 * which path runs, and the StopAllCoroutines calls in catch and collect cancel a pending
 * countdown. Init must run before collisions matter, since it assigns mRigidbody and hitedRabbids.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Vallara.XR.ShelfGame;
using UnityEngine;
using Yield = Vallara.Data.Utilities.Yielders;

namespace MallMiniGame
{
    /// <summary>
    /// The required Rigidbody is switched between kinematic (resting on a shelf or held) and
    /// simulated (knocked, dropped or shot).
    /// </summary>
    [RequireComponent(typeof(BoxCollider)), RequireComponent(typeof(Rigidbody))]
    public class Ingredient : MonoBehaviour, IPoolableObject
    {
        /// <summary>
        /// Minimum rigidbody speed for a collision with a rabbid to send it a hit event; a touch at
        /// 0.2 is ignored, one at 0.5 counts.
        /// </summary>
        private const float sendRabbidHitEventTreshold = .3f;

        /// <summary>
        /// Kind data set by Init and RepositionIngredient; the ids sent by the events and the pool
        /// key come from it.
        /// </summary>
        [HideInInspector]
        public ShelfIngredientScriptableObject details;

        /// <summary>
        /// Static events shared by every instance; the int sent with collect and release is always
        /// 1 here.
        /// </summary>
        public static event Action OnRepoolObjectEvent;
        public static event Action<Ingredient> OnRepositionChecklistIngredientEvent;
        public static event Action<IngredientsIDs, int> OnCollectIngredientEvent;
        public static event Action<IngredientsIDs, int> OnReleaseIngredientEvent;
        public static event Action<IngredientsIDs> OnCollectByRabbidEvent;
        public static event Action<IngredientsIDs> OnChameleonStealIngredient;
        public static event Action<GameObject> OnRabbidCatchIngredientEvent;

        public bool HasProjectile => details != null && details.projectileRef != null;
        public bool IsOnChecklist { get; private set; }
        public bool IsOnSpawnPoint { get; private set; }
        /// <summary>
        /// True only while neither the chameleon gun nor a stanag holds the ingredient; a rabbid
        /// holding it does not change this.
        /// </summary>
        public bool IsOnTheShelf => chameleonGun == null && stanag == null;

        /// <summary>
        /// Set by EatByRabbid so that RepoolObject also pools a checklist ingredient, which it
        /// would otherwise keep.
        /// </summary>
        private bool isEatByRabbid = false;

        /// <summary>
        /// Disabled while the chameleon gun holds the ingredient and re-enabled by
        /// SetCollidersStatus(true).
        /// </summary>
        public Collider raycastCollider;
        /// <summary>
        /// Init halves this marker's local Y to get offset, used by UpdateIngredient.
        /// </summary>
        [SerializeField]
        public Transform heightOffset;
        /// <summary>
        /// Reactivated when the ingredient is shot or caught by a rabbid.
        /// </summary>
        [SerializeField]
        private GameObject collidersContainer;
        [SerializeField]
        private List<Collider> ingredientColliders;
        /// <summary>
        /// Origin of the downward ground raycast in calculateHeight, so disappearing smoke is
        /// placed relative to the floor.
        /// </summary>
        [SerializeField]
        private Transform disapperSmokePosition;

        private Rigidbody mRigidbody;

        /// <summary>
        /// The slot and its ingredientRef point at each other until ClearIngredientReference breaks
        /// the link.
        /// </summary>
        public IngredientSpawnPoint spawnPoint;
        /// <summary>
        /// The holder references: a non-null value marks a rabbid, the gun or a stanag as holding
        /// the ingredient.
        /// </summary>
        public NPC_Controller npcController;
        public itemChameleonGun chameleonGun;
        public Stanag stanag;

        /// <summary>
        /// Set when an object named with "ExplosionArea" strikes it; later collisions then skip the
        /// rabbid-hit logic until Init, RepositionIngredient or Shoot reset it.
        /// </summary>
        private bool isMoving = false;
        /// <summary>
        /// Guards waitToReposition so a second countdown does nothing while one is pending.
        /// </summary>
        private bool isWaitingToBeRepositioned = false;

        private float offset;
        /// <summary>
        /// Time.time at placement; collisions in the next 0.2 s are ignored so settling contacts
        /// don't knock it off.
        /// </summary>
        private float putOnShelfTime;

        /// <summary>
        /// Scratch values for waitToReposition and calculateHeight.
        /// </summary>
        private float random;
        private float result;

        /// <summary>
        /// Handle to the running CheckKinematic so a new Shoot can stop the previous one.
        /// </summary>
        private Coroutine coroutine;
        private GenericFXController smoke;
        private CornHit rabbidHit;
        private List<ContactPoint> contacts;
        private List<NPC_Controller> hitedRabbids;

        private RaycastHit hit;

        #region Monobehaviour
        /// <summary>
        /// Subscribed only while enabled, so pooled, inactive ingredients ignore drop events.
        /// </summary>
        private void OnEnable()
        {
            usableItem.OnDropObjectEvent += onGrabHandler;
        }

        private void OnDisable()
        {
            usableItem.OnDropObjectEvent -= onGrabHandler;
        }

        /// <summary>
        /// Every enabled ingredient hears this static event, so only the one GVRHalfHand reports as
        /// grabbed reacts; a drop starts its reposition countdown.
        /// </summary>
        private void onGrabHandler(bool _drop)
        {
            if (gameObject != GVRHalfHand.Instance.m_grabbedObject)
                return;

            if (_drop)
            {
                StartCoroutine(waitToReposition());
            }
        }

        private void OnCollisionEnter(Collision _other)
        {
            // Example: placed at t=10.0, a contact at t=10.15 is ignored.
            if (Time.time - putOnShelfTime < .2f)
                return;

            // While a rabbid holds this ingredient, plunger contacts are left to other handlers.
            if (npcController != null && _other.gameObject.GetComponent<PlungerBehavior>() != null)
                return;

            // Hitting an ingredient that a rabbid carries hits that rabbid.
            if (_other.gameObject.HasComponent(out Ingredient ingredientRef) && ingredientRef.npcController != null)
                ingredientRef.npcController.SendEvent(new HitEvent(HitEvent.HitType.DefaultProjectile));

            // A resting ingredient is knocked loose along the impact direction; TakeHit clears the
            // kinematic flag, so the check below lets that same collision continue.
            if (mRigidbody.isKinematic)
                TakeHit(_other.relativeVelocity.normalized);

            if (isMoving || mRigidbody.isKinematic)
                return;

            var otherRabbid = _other.transform.GetComponent<NPC_Controller>();
            // Only a free ingredient, not carried by a rabbid, can hit a rabbid, and each rabbid
            // at most once until hitedRabbids is renewed; the rabbid's "HitRabbid" blackboard flag
            // also blocks it.
            if (npcController == null && otherRabbid != null && !hitedRabbids.Contains(otherRabbid) && !otherRabbid.m_blackboard.GetValue<bool>("HitRabbid"))
            {
                if (mRigidbody.velocity.magnitude > sendRabbidHitEventTreshold)
                {
                    otherRabbid.SendEvent(new HitEvent(HitEvent.HitType.DefaultProjectile));

                    AddHitedRabbid(otherRabbid);
                    contacts = new List<ContactPoint>(_other.contacts);
                    // One pooled hit effect plays per contact whose collider is tagged "Rabbid".
                    foreach (var contact in contacts)
                    {
                        if (contact.otherCollider.gameObject.CompareTag("Rabbid"))
                        {
                            rabbidHit = (CornHit)itemChameleonGun.poolManager.GetObjectOfType(typeof(CornHit), "RabbidHit");
                            rabbidHit.PlayAtPosition(contact.point);
                        }
                    }
                }
            }

            if (!_other.gameObject.name.Contains("ExplosionArea"))
                return;

            isMoving = true;
        }
        #endregion

        #region custom methods
        /// <summary>
        /// Example: forceDirection (0,0,1) with forceDirectionMultiplier 3 gives an impulse of
        /// (0,0,3); the reposition countdown then starts.
        /// </summary>
        public void TakeHit(Vector3 forceDirection)
        {
            mRigidbody.isKinematic = false;
            mRigidbody.AddForce(IngredientsManager.Instance.forceDirectionMultiplier * forceDirection, ForceMode.Impulse);
            IsOnSpawnPoint = false;

            StartCoroutine(waitToReposition(false));
        }

        /// <summary>
        /// Null and already listed rabbids are ignored.
        /// </summary>
        public void AddHitedRabbid(NPC_Controller _npcController)
        {
            if (_npcController != null && !hitedRabbids.Contains(_npcController))
                hitedRabbids.Add(_npcController);
        }

        /// <summary>
        /// Resets all flight and holder state for reuse from the pool, activates the object, and
        /// binds it to the spawn point, whose callback supplies the pose for this ingredient id;
        /// returns this for chaining.
        /// </summary>
        public Ingredient Init(IngredientSpawnPoint _spawnPoint, ShelfIngredientScriptableObject _object, bool _isOnChecklist, bool _useSmoke = true)
        {
            removePlugers();
            SetCollidersStatus(true);
            putOnShelfTime = Time.time;
            isWaitingToBeRepositioned = false;
            isMoving = false;
            gameObject.SetActive(true);

            details = _object;

            IsOnChecklist = _isOnChecklist;
            // Strips the suffix Unity adds to instantiated copies.
            name = name.Replace("(Clone)", string.Empty);

            offset = heightOffset.localPosition.y / 2f;

            mRigidbody = GetComponent<Rigidbody>();
            mRigidbody.isKinematic = true;
            // Continuous detection keeps fast shots from passing through thin colliders.
            mRigidbody.collisionDetectionMode = CollisionDetectionMode.Continuous;
            IsOnSpawnPoint = true;

            hitedRabbids = new List<NPC_Controller>();

            // With a null spawn point the ingredient keeps its current parent and pose.
            if (_spawnPoint != null)
            {
                if (_useSmoke)
                    ShowSmoke(_spawnPoint.transform, new Vector3(0f, -.15f, 0f), true);

                transform.SetParent(_spawnPoint.transform);
                spawnPoint = _spawnPoint;
                spawnPoint.ingredientRef = this;
                spawnPoint.GetIngredientDetails(details.ingredientId, (pos, rot) =>
                {
                    transform.position = pos;
                    transform.rotation = Quaternion.Euler(rot);
                });
            }

            return this;
        }

        /// <summary>
        /// Like Init, but it relies on mRigidbody already being set, does not activate or rename
        /// the object, keeps hitedRabbids and always shows smoke.
        /// </summary>
        public void RepositionIngredient(IngredientSpawnPoint _spawnPoint, ShelfIngredientScriptableObject _object, bool _isOnChecklist)
        {
            removePlugers();
            SetCollidersStatus(true);
            putOnShelfTime = Time.time;
            isWaitingToBeRepositioned = false;
            isMoving = false;

            details = _object;

            IsOnChecklist = _isOnChecklist;

            mRigidbody.isKinematic = true;
            IsOnSpawnPoint = true;

            if (_spawnPoint != null)
            {
                transform.SetParent(_spawnPoint.transform);
                ShowSmoke(_spawnPoint.transform, new Vector3(0f, -.15f, 0f), true);
                spawnPoint = _spawnPoint;
                spawnPoint.ingredientRef = this;
                spawnPoint.GetIngredientDetails(details.ingredientId, (pos, rot) =>
                {
                    transform.position = pos;
                    transform.rotation = Quaternion.Euler(rot);
                });
            }
        }

        /// <summary>
        /// Example: offset 0.1 with up (0,1,0) turns _pos (0,1,0) into (0,0.9,0).
        /// </summary>
        public void UpdateIngredient(Vector3 _pos, Quaternion _rot)
        {
            transform.position = _pos - transform.up * offset;
            transform.rotation = _rot;
        }

        /// <summary>
        /// Takes a pooled smoke effect; local mode parents it to _parent and throws on null, world
        /// mode plays it without reparenting.
        /// </summary>
        public void ShowSmoke(Transform _parent, Vector3 _position, bool _isLocalPosition)
        {
            smoke = (GenericFXController)itemChameleonGun.poolManager.GetObjectOfType(typeof(GenericFXController), GenericFXType.IngredientSmoke.ToString());

            if (_isLocalPosition)
            {
                if (_parent == null)
                    throw new Exception("Trying instantiate smoke at local position, but the parent is NULL!");

                smoke.transform.SetParent(_parent);
                smoke.PlayAtLocalPosition(_position);
            }
            else
            {
                smoke.PlayAtPosition(_position);
            }
        }

        /// <summary>
        /// Hides the ingredient far below the scene and marks it eaten so a later RepoolObject
        /// pools it even if it is on the checklist.
        /// </summary>
        public void EatByRabbid()
        {
            isEatByRabbid = true;
            transform.SetParent(null);
            transform.position = new Vector3(0, -10000, 0);
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Freezes it, cancels any countdown and announces the catch; with null details only the
        /// catch event fires and the gun keeps its reference.
        /// </summary>
        public void CatchByRabbid(NPC_Controller _npcController)
        {
            mRigidbody.isKinematic = true;
            collidersContainer.SetActive(true);
            StopAllCoroutines();
            isWaitingToBeRepositioned = false;
            gameObject.SetActive(true);
            OnRabbidCatchIngredientEvent?.Fire(gameObject);

            if (details == null)
                return;

            OnCollectByRabbidEvent?.Fire(details.uiIngredientRef.ingredientId);

            if (GameState.Instance != null)
                GameState.Instance.RabbidCollectsIngredient(this.gameObject);

            // Frees the gun's munition slot so the gun no longer holds it.
            if (chameleonGun != null && chameleonGun.currentMunition != null)
            {
                chameleonGun.currentMunition.SetInitLayer();
                chameleonGun.currentMunition = null;
                chameleonGun = null;
            }

            npcController = _npcController;
        }
        /// <summary>
        /// Shows the discover tutorial once for checklist ingredients, then takes the ingredient
        /// from its slot or from a rabbid, which becomes "Mad".
        /// </summary>
        public void CatchByChameleon(itemChameleonGun _chameleonGun)
        {
            if (IsOnChecklist && !ChecklistManager.Instance.PlayedDiscoverFirstObjectTutorial)
                ChecklistManager.Instance.PlayDiscoverFirstObjectTutorial();

            StopAllCoroutines();
            isWaitingToBeRepositioned = false;
            raycastCollider.enabled = false;
            chameleonGun = _chameleonGun;
            IsOnSpawnPoint = false;

            hitedRabbids = new List<NPC_Controller>();

            if (npcController != null)
            {
                npcController.m_blackboard.SetValue("Mad", true);
                OnChameleonStealIngredient?.Fire(details.ingredientId);

                if (GameState.Instance != null)
                    GameState.Instance.RabbidDropsIngredient(this.gameObject);

                npcController = null; //  needed to avoid ingredient to be repositioned after it's dropped by the rabbid on map
            }

            transform.SetParent(null);
        }

        /// <summary>
        /// Waits 0.1 s for the shot force to act, then polls each frame until the body stops or
        /// falls below y=-50, and freezes it.
        /// </summary>
        private IEnumerator CheckKinematic()
        {
            yield return Yield.Get(.1f);

            while (mRigidbody.velocity.magnitude > 0f && transform.position.y > -50f)
                yield return null;

            mRigidbody.isKinematic = true;
        }

        public void RepoolObject()
        {
            // Checklist ingredients stay alive unless a rabbid ate them.
            if (IsOnChecklist && !isEatByRabbid)
                return;

            // Example: ground 0.5 below the marker gives a height of 0.65, so smoke appears 0.15
            // below the hit point.
            ShowSmoke(null, disapperSmokePosition.position - Vector3.up * calculateHeight(), false);

            StopAllCoroutines();

            OnRepoolObjectEvent?.Fire();

            // Pooled under the ingredient id string so Init can reuse it for the same kind.
            itemChameleonGun.poolManager.AddObjectInPool(typeof(Ingredient), details.ingredientId.ToString(), this);

            transform.SetParent(null);
            transform.position = new Vector3(0, -10000, 0);
            gameObject.SetActive(false);
            
            if (spawnPoint != null)
            {
                spawnPoint.ClearIngredientReference(this);
                spawnPoint = null;
            }
        }

        //  sent by Stanag
        public void CollectIngredient(Stanag _stanag)
        {
            // Only checklist ingredients count toward collection; setting stanag and stopping
            // coroutines keeps a stored ingredient from being repooled.
            if (IsOnChecklist)
                OnCollectIngredientEvent?.Fire(details.uiIngredientRef.ingredientId, 1);

            stanag = _stanag;

            StopAllCoroutines();
        }

        //  sent by Stanag
        public void ReleaseIngredient()
        {
            // Fires for any ingredient, checklist or not.
            OnReleaseIngredientEvent?.Fire(details.uiIngredientRef.ingredientId, 1);

            stanag = null;
        }

        /// <summary>
        /// Clears every holder and zeroes leftover velocity so only this force acts; torque about
        /// -right makes it spin.
        /// </summary>
        public void Shoot(Vector3 _direction, float _shootForce, float _torqueForce)
        {
            collidersContainer.SetActive(true);
            npcController = null;
            chameleonGun = null;
            isMoving = false;
            mRigidbody.isKinematic = false;

            mRigidbody.angularVelocity = mRigidbody.velocity = Vector3.zero;

            mRigidbody.AddForce(_direction * _shootForce);

            if (_torqueForce > 0f)
            {
                mRigidbody.AddTorque(-transform.right * _torqueForce);
            }

            if (coroutine != null)
                StopCoroutine(coroutine);

            coroutine = StartCoroutine(CheckKinematic());
            StartCoroutine(waitToReposition());
        }

        /// <summary>
        /// Hides it below the scene; the countdown then repositions or repools it.
        /// </summary>
        public void MoveOffscreen()
        {
            transform.SetParent(null);
            transform.position = new Vector3(0f, -10000f, 0f);

            StartCoroutine(waitToReposition());
        }

        public void showRepositionSmoke()
        {
            ShowSmoke(null, disapperSmokePosition.position - Vector3.up * calculateHeight(), false);
        }
        #endregion

        #region utility methods
        /// <summary>
        /// Toggles every listed collider plus the raycast collider together.
        /// </summary>
        public void SetCollidersStatus(bool _status)
        {
            for (int i = 0; i < ingredientColliders.Count; i++)
                ingredientColliders[i].enabled = _status;

            raycastCollider.enabled = _status;
        }

        /// <summary>
        /// Plungers stuck as children are moved to y=-500, not destroyed.
        /// </summary>
        private void removePlugers()
        {
            var plugers = GetComponentsInChildren<PlungerBehavior>();
            if (plugers.Length > 0)
            {
                for (int i = 0; i < plugers.Length; i++)
                {
                    plugers[i].transform.position = new Vector3(0, -500, 0);
                }
            }
        }

        #endregion

        #region coroutines
        /// <summary>
        /// Announces itself so a listener can place it again, then detaches and frees its slot.
        /// </summary>
        private void repositionChecklistIngredient()
        {
            OnRepositionChecklistIngredientEvent?.Fire(this);
            transform.SetParent(null);
            hitedRabbids = new List<NPC_Controller>();

            if (spawnPoint != null)
            {
                spawnPoint.ClearIngredientReference(this);
                spawnPoint = null;
            }
        }
        /// <summary>
        /// Skipped while in a stanag or already waiting; the flag stays true until a reset.
        /// Checklist ingredients wait reposionTimeForChecklistIngredients seconds, others a random
        /// time in repoolTimeForNormalIngredients, e.g. (5,10) might give 7.3 s.
        /// </summary>
        private IEnumerator waitToReposition(bool firstFreeTheSpawnPoint = true)
        {
            if (stanag == null && !isWaitingToBeRepositioned)
            {
                isWaitingToBeRepositioned = true;

                if (IsOnChecklist)
                {
                    yield return Yield.Get(IngredientsManager.Instance.reposionTimeForChecklistIngredients);
                    repositionChecklistIngredient();
                }
                else
                {
                    random = UnityEngine.Random.Range(IngredientsManager.Instance.repoolTimeForNormalIngredients.x, IngredientsManager.Instance.repoolTimeForNormalIngredients.y);
                    yield return Yield.Get(random);
                    RepoolObject();
                }
            }
        }

        /// <summary>
        /// Casts up to 5 units down on checkHeightLayerMask; a miss yields 0.15.
        /// </summary>
        private float calculateHeight()
        {
            result = 0;
            if (Physics.Raycast(disapperSmokePosition.position, Vector3.down, out hit, 5, MallIngredientsSpawnController.Instance.checkHeightLayerMask))
            {
                result = Vector3.Distance(disapperSmokePosition.position, hit.point);
            }
            return result + .15f;
        }

        #endregion
    }
}
