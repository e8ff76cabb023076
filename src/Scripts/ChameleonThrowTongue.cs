/*
 * Runs the chameleon's tongue in three steps: a throw animation whose event launches the tongue
 * tip toward a raycast point, a catch step that sorts what was hit, and a retraction that decides
 * what the caught object becomes. While updateTongue is true, Update pins the tongue end to the
 * tongue start; ThrowTongue clears it, and each path that finishes retracting sets it again. The
 * caught object is held in catchedTransform, which Update moves to catchPosition each frame and
 * which ThrowTongueBack may replace with a pooled projectile. Execute only starts the animation,
 * so the throw waits for the animation event.
 */
using System.Collections;
using UnityEngine;
using System;
using Random = UnityEngine.Random;

namespace MallMiniGame
{
    [RequireComponent(typeof(itemChameleonGun))]
    public class ChameleonThrowTongue : MonoBehaviour
    {

        /// <summary>
        /// A serialized pair of object name and offset. GetCatchedObjectOffset uses it to set how
        /// far along local z a caught non-ingredient object is held.
        /// </summary>
        [Serializable]
        private class CatchedObjectOffset
        {
            public string name;
            public float offset;
        }
        
        [SerializeField]
        private Transform tongueStart = null;
        [SerializeField]
        private Transform tongueEnd = null;
        [SerializeField]
        private Transform catchPosition = null;
        [SerializeField]
        public ChameleonMaterialController materialController = null;
        [SerializeField]
        private CatchedObjectOffset[] catchedObjects = null;
        [SerializeField]
        private float tongueSpeed = 0f;
        [SerializeField]
        private float tonngueBackSpeed = 0f;
        [SerializeField]
        private float defaultStopTime = 0f;
        /// <summary>
        /// Compared in ThrowTongueBackIn against this transform's movement in one frame, multiplied
        /// by 100.
        /// </summary>
        [SerializeField]
        private float throwTongueBackAtMinDelta = 0f;
        /// <summary>
        /// A float used as a counter: each blank shot that plays the tutorial subtracts 1.
        /// </summary>
        [SerializeField]
        private float maxTimesToPlayShootBlankTutorial = 0f;
        
        public CatchedTransform catchedTransform;

        private RaycastHit remoteHit;
        private Transform transformHit;
        private itemChameleonGun chameleonGun;
        /// <summary>
        /// Makes the first power-up tutorial play at most once per component instance.
        /// </summary>
        private bool firstPowerUp = false;
        private bool updateTongue;
        private bool playShootBlankTutorial;
        private float catchPositionOffset;
        private Vector3 prevPosition;
        private Transform remoteTransform;
        private float distance;
        private Vector3 destination;
        
        public bool tongueIsThrowing
        {
            get; 
            private set;
        }

        public Vector3 tonguePosition
        {
            get
            {
                return tongueStart.position;
            }
        }

        private void OnEnable()
        {
            chameleonGun.anim.throwTongueEvent.action += ThrowTongue;
            chameleonGun.anim.swallowEvent.action += SwallowIdle;
        }

        private void OnDisable(){
            chameleonGun.anim.throwTongueEvent.action -= ThrowTongue;
            chameleonGun.anim.swallowEvent.action -= SwallowIdle;
        }
        
        private void OnDestroy()
        {
            EventManager.Instance.UnregisterListener<GrabEvent>(OnGrabChameleon);
        }

        private void Awake()
        {
            chameleonGun = GetComponent<itemChameleonGun>();
            updateTongue = true;
            // The authored z of catchPosition is saved before CatchObject overwrites it, and it
            // serves as the default hold distance.
            catchPositionOffset = catchPosition.localPosition.z;
            // The blank-shot tutorial is offered only when Mall.Instance exists and SaveData
            // reports that the Mall code has not been picked.
            playShootBlankTutorial = Mall.Instance != null && !SaveData.IsCodePicked(Levels.Mall);
        }

        private void Start()
        {
            // Reparenting tongueEnd away from tongueStart lets it travel on its own, so Update
            // must copy tongueStart's pose while the tongue is idle.
            tongueEnd.SetParent(chameleonGun.chameleonCont);
            EventManager.Instance.RegisterListener<GrabEvent>(OnGrabChameleon);
        }

        private void OnGrabChameleon(GameplayEvent _event)
        {
            var grabEvent = (GrabEvent)_event;
            
            // When this chameleon itself is grabbed, any throw in progress is dropped and the
            // tongue goes back to following its start.
            if (grabEvent?.m_take == true && grabEvent.m_grabbedObj == gameObject)
            {
                tongueIsThrowing = false;
                updateTongue = true;
                chameleonGun.anim.Play(chameleonGun.anim.idleAnimation);
            }
        }

        public void Execute()
        {
            chameleonGun.anim.CrossFade(chameleonGun.anim.throwTongueAnimation, 0.3f);
            tongueIsThrowing = true;
        }

        private void Update()
        {
            if (catchedTransform != null)
            {
                // A destroyed caught object compares equal to null under Unity's equality, and
                // then the hold is dropped and the gun goes idle.
                if (catchedTransform.gameObject != null)
                {
                    catchedTransform.Update(catchPosition);
                }
                else
                {
                    chameleonGun.anim.Play(chameleonGun.anim.idleAnimation);
                    catchedTransform = null;
                }
            }

            if (updateTongue)
            {
                tongueEnd.position = tongueStart.position;
                // The rotation is copied from the first child, so this object needs at least one
                // child.
                tongueEnd.eulerAngles = transform.GetChild(0).eulerAngles;
            }
        }

        private void ThrowTongue()
        {
            updateTongue = false;
            chameleonGun.PlayThrowTongue();
            
            // A player aims with the remote's ray and transform; otherwise the ray goes forward
            // from this object.
            remoteHit = chameleonGun.m_userIsPlayer ? RaycastManager.Instance.GetRemoteRaycastHit() : RaycastManager.Instance.GetForwardRaycast(transform);
            remoteTransform = chameleonGun.m_userIsPlayer ? RaycastManager.Instance.m_remoteTransform : transform;
            
            if (remoteHit.transform != null)
            {
                distance = Vector3.Distance(tongueStart.position, remoteHit.point);
                
                // A hit beyond MaxTongueDistance is capped to a point that far along the aim
                // transform's forward. For example, with a maximum of 5 and a hit at 7, the tip
                // stops 5 units out and the callback below treats the throw as a miss.
                if (distance > chameleonGun.MaxTongueDistance)
                {
                    destination = remoteTransform.position + remoteTransform.forward * chameleonGun.MaxTongueDistance;
                }
                else
                {
                    destination = remoteHit.point;
                }
            }
            else
            {
                // With no hit, distance keeps its value from an earlier throw, but transformHit is
                // null, so the callback still takes the miss branch.
                destination = remoteTransform.position + remoteTransform.forward * chameleonGun.MaxTongueDistance;
            }
            
            StartCoroutine(StaticMethods.moveTowardsPoint(tongueEnd, destination, tongueSpeed, () =>
            {
                transformHit = remoteHit.transform;
                // The test is strictly less than: a hit at exactly MaxTongueDistance reaches the
                // hit point but still counts as a miss.
                if (transformHit != null && distance < chameleonGun.MaxTongueDistance)
                {
                    // Any hit in range turns the blank-shot tutorial off for the rest of this
                    // instance's life.
                    playShootBlankTutorial = false;

                    if (StaticMethods.HasComponent<NPC_Controller>(transformHit.gameObject, out NPC_Controller characterController))
                    {
                        //its an npc
                        chameleonGun.PlayBadTaste();
                        // NPCs are not caught, and the tongue returns at once without the wait in
                        // ThrowTongueBackIn.
                        ThrowTongueBack();
                    }
                    else if (transformHit.gameObject.layer == (int)Constant.Layer.Interactive)
                    {
                        GameObject shooter = GVRHalfHand.Instance.gameObject;
                        if (!chameleonGun.m_userIsPlayer)
                        {
                            shooter = gameObject;
                        }
                        // An object on the Interactive layer is wrapped, its physics is disabled
                        // and its hold offset is set before the wait to retract begins.
                        catchedTransform = new CatchedTransform(transformHit, shooter, false);
                        catchedTransform.DisablePhysics();
                        CatchObject(transformHit.gameObject);
                        StartCoroutine(ThrowTongueBackIn(defaultStopTime));
                    }
                    else
                    {
                        chameleonGun.PlayBadTaste();
                        StartCoroutine(ThrowTongueBackIn(defaultStopTime));
                    }
                    
                }
                else
                {
                    if (playShootBlankTutorial && Mall.Instance != null)
                    {
                        TutorialManager.Instance.PlayTutorial(tutorialID.Tuto_Mall_GEN_96);
                        // For example, with a starting count of 2, the second blank shot brings it
                        // to 0 and stops further tutorials.
                        maxTimesToPlayShootBlankTutorial--;
                        playShootBlankTutorial = maxTimesToPlayShootBlankTutorial <= 0 ? false : true;
                    }
                    ThrowTongueBack();
                }
            }));
        }

        private IEnumerator ThrowTongueBackIn(float _time)
        {
            // Starting prevPosition at the current position makes the first measured movement 0,
            // so the loop runs at least one frame when _time is positive and the threshold is
            // above 0.
            prevPosition = transform.position;
            
            // Waits until _time runs out or the chameleon moves fast. With a threshold of 5, a
            // move of more than 0.05 units in one frame ends the wait early.
            while (_time > 0 && Vector3.Distance(transform.position, prevPosition) * 100 < throwTongueBackAtMinDelta)
            {
                _time -= Time.deltaTime;
                prevPosition = transform.position;
                yield return null;
            }

            if (catchedTransform != null)
            {
                // The caught object's canBeUpdated flag and the grab sound come only after the
                // wait ends.
                catchedTransform.canBeUpdated = true;
                chameleonGun.PlayGrabObject();
            }

            ThrowTongueBack();
        }

        public void ThrowTongueBack()
        {
            transformHit = null;
            StartCoroutine(StaticMethods.moveTowardsTransform(tongueEnd, tongueStart, tonngueBackSpeed, () =>
            {
                if (catchedTransform != null)
                {
                    // A usable item goes straight to the player's hand through GVRHalfHand and the
                    // method returns early, so this branch resets the tongue flags itself.
                    if (StaticMethods.HasComponent<usableItem>(catchedTransform.gameObject, out usableItem usableItem))
                    {
                        //its a usable item
                        tongueIsThrowing = false;
                        updateTongue = true;
                        GVRHalfHand.Instance.GrabObject(usableItem.gameObject);
                        if (TeleporterToolReminderToUse.Instance)
                        {
                            TeleporterToolReminderToUse.Instance.Activate();
                        }
                        return;
                    }
                    
                    if (StaticMethods.HasComponent<Ingredient>(catchedTransform.gameObject, out Ingredient ingredient))
                    {
                        //its an ingredient
                        if (!ingredient.IsOnChecklist && ingredient.HasProjectile)
                        {
                            catchPosition.localEulerAngles = Vector3.zero;
                            ProjectileScriptableObject projectileDetails = ingredient.details.projectileRef;
                            // The projectile class is looked up by name in the MallMiniGame
                            // namespace and fetched from the shared pool under its projectile ID
                            // string.
                            BaseProjectile newProjectile = (BaseProjectile)itemChameleonGun.poolManager.GetObjectOfType(Type.GetType("MallMiniGame." + projectileDetails.projectileType), projectileDetails.projectileId.ToString());
                            materialController.ChangeToTexture(ingredient.details.ingredientId);
                            // The original ingredient gets its layer back and is moved offscreen
                            // below, while catchedTransform is rebuilt around the new projectile
                            // at catchPosition.
                            catchedTransform.SetInitLayer();
                            GameObject shooter = GVRHalfHand.Instance.gameObject;
                            if (!chameleonGun.m_userIsPlayer)
                            {
                                shooter = gameObject;
                            }
                            catchedTransform = new CatchedTransform(newProjectile.Init(catchPosition, projectileDetails), shooter, true);
                            ingredient.MoveOffscreen();
                            chameleonGun.anim.CrossFade(chameleonGun.anim.swallowAnimationStart, 0.3f);
                            chameleonGun.PlaySwallowObject();

                            if (!SaveData.IsCodePicked(Levels.Mall) && !firstPowerUp)
                            {
                                firstPowerUp = true;
                                TutorialManager.Instance.PlayTutorial(tutorialID.Tuto_Mall_SYN_201);
                            }
                        }
                        else
                        {
                            chameleonGun.anim.CrossFade(chameleonGun.anim.grabAnimation, 0.3f);
                        }
                    }                   
                    else
                    {
                        //its a regular object
                        chameleonGun.anim.CrossFade(chameleonGun.anim.grabAnimation, 0.3f);
                    }                    
                }
                else
                {
                    //it has not catched object
                    chameleonGun.anim.Play(chameleonGun.anim.idleAnimation);
                }

                // Every path reaches these resets except the usable item branch, which returns
                // earlier.
                tongueIsThrowing = false;
                updateTongue = true;
            }));
        }

        public void CatchObject(GameObject _object)
        {
            if (StaticMethods.HasComponent<Ingredient>(_object, out Ingredient ingredient))
            {
                // Ingredients are held turned 180 degrees about y. Their details offset is used
                // unless it is -1, in which case the saved default applies.
                catchPosition.localEulerAngles = new Vector3(0,180,0);
                catchPosition.localPosition = new Vector3(0,0, (ingredient.details.chameleonOffset != -1f) ? ingredient.details.chameleonOffset : catchPositionOffset);
                ingredient.CatchByChameleon(chameleonGun);
            }
            else
            {
                // Any other object gets an offset looked up by its name.
                catchPosition.localPosition = new Vector3(0f, 0f, GetCatchedObjectOffset(_object.name));
            }
        }

        private void SwallowIdle()
        {
            chameleonGun.anim.CrossFade(chameleonGun.anim.swallowAnimationIdle, 0.3f);
        }

        /// <summary>
        /// Works in two passes: an exact name match wins first, then the first entry whose name is
        /// a prefix of the object's name, then the default. For example, an entry named Box matches
        /// an object named Box (1) only when no entry is named exactly Box (1).
        /// </summary>
        private float GetCatchedObjectOffset(string _name)
        {
            foreach (CatchedObjectOffset catchedObject in catchedObjects)
            {
                if (catchedObject.name == _name)
                {
                    return catchedObject.offset;
                }
            }
                
            foreach (CatchedObjectOffset catchedObject in catchedObjects)
            {
                // The length test keeps Substring from throwing when the object's name is shorter
                // than the entry's.
                if (catchedObject.name.Length <= _name.Length && catchedObject.name == _name.Substring(0, catchedObject.name.Length))
                {
                    return catchedObject.offset;
                }
            }

            return catchPositionOffset;
        }
    }
}
