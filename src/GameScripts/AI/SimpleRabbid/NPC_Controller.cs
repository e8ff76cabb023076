/*
 * Drives one navigating NPC. Update runs U-turn handling, navigation, animator controller
 * swapping, animator parameters, player look-connection, an optional zero-delta animator update,
 * agent/obstacle switching and respawn checks, in that order. The NavMeshAgent only plans
 * (position and rotation updates are off), and the transform is moved to the agent's nextPosition
 * only when the NPC faces its path and an animation marker has set mb_canMove. Behaviour logic
 * shares state with this class through blackboard keys such as Connected, CarriedObject,
 * TargetObject, GiveTarget, Flee and HitRabbid. Local and global events write those keys and
 * animator triggers. Start registers the listeners that OnDestroy removes, and
 * m_componentActivityMask gates which features run.
 */
using UnityEngine;
using UnityEngine.Events;
using VRStandardAssets.Utils;
using NodeCanvas.Framework;
using System.Collections;
using System.Collections.Generic;
using System;
using Lights;

public class NPC_Controller : GameplayEventSystem
{
    /// <summary>
    /// Each member is a single bit, so masks combine with bitwise OR. For example, Animator |
    /// Collider is 1 + 4 = 5.
    /// </summary>
    [System.Flags]
    public enum ComponentActivityMask
    {
        Animator = (1 << 0),
        Renderer = (1 << 1),
        Collider = (1 << 2),
        Rigidbody = (1 << 3),
        NavMeshAgent = (1 << 4),
        VRInteractiveItem = (1 << 5),
        FOV = (1 << 6),
        SoundDetector = (1 << 7),
        LookAt = (1 << 8),
        FX = (1 << 9),
        Shadow = (1 << 10),
    };

    /// <summary>
    /// Number of frames QuickBlendToTargetCor spreads a rotation over.
    /// </summary>
    const float c_quickBlendFrames = 7f;

    [HideInInspector]
    public NPC_AnimReferences m_animRefs;
    public NPC_Config m_config;
    public NPC_AnimConfig m_animConfig;

    [HideInInspector]
    public LODGroup m_LODGroup;
    [SerializeField]
    private GameObject m_colliderObject;

    [NotZero]
    public NPC_Category m_category;

    [HideInInspector]
    public VRInteractiveItem m_VRInteractiveItem;
    [HideInInspector]
    public Rigidbody m_rigidBody;
    [HideInInspector, SerializeField]
    public NavMeshAgent m_navMeshAgent;
    [HideInInspector]
    [SerializeField]
    public NavMeshObstacle m_navMeshObstacle;
    [HideInInspector]
    public Animator m_animator;
    [HideInInspector]
    public Transform m_transform;
    /// <summary>
    /// Starts with every flag set except Rigidbody, so applying this default leaves collision
    /// detection off on the rigidbody.
    /// </summary>
    [EnumFlags]
    [SerializeField]
    private ComponentActivityMask m_componentActivityMask = ~ComponentActivityMask.Rigidbody;

    /// <summary>
    /// Moves the carried object in LateUpdate while its m_enabled is true. Awake hands it the
    /// animation references.
    /// </summary>
    private CarriedObjManager m_carriedObjManager = new CarriedObjManager();

    [HideInInspector]
    public SphereCollider m_rabbidHead;

    [SerializeField, HideInInspector]
    private GameplayEventSystem m_gameplayEventSystem;
    [HideInInspector]
    public Blackboard m_blackboard;

    [HideInInspector]
    public NPC_LookAt m_lookAtComponent;


    [SerializeField, HideInInspector]
    private BlobShadow m_shadowComponent;

    /// <summary>
    /// Snapshot buffers for UpdateAnimController. This one and m_animatorParams are sized once in
    /// Start from the animator's layer and parameter counts.
    /// </summary>
    AnimatorStateInfo[] m_layerInfo;
    AnimatorParamData[] m_animatorParams;
    /// <summary>
    /// Reallocated on every controller swap.
    /// </summary>
    float[] m_layerWeights;
    /// <summary>
    /// One saved animator parameter. Only the field matching m_type is meaningful, and triggers
    /// reuse m_boolValue to record whether they were pending.
    /// </summary>
    struct AnimatorParamData
    {
        public int m_name;
        public AnimatorControllerParameterType m_type;
        public float m_floatValue;
        public bool m_boolValue;
        public int m_intValue;
    };
    /// <summary>
    /// Last GiveEvent received. The grab-stop animation marker sets its mb_grabbed.
    /// </summary>
    [NonSerialized]
    public GiveEvent m_giveEvent;

    /// <summary>
    /// Coroutine handles are kept so a new request can stop the previous one before starting again.
    /// </summary>
    private Coroutine m_turnCoroutine;
    private Coroutine m_jumpCoroutine;
    private Coroutine m_offMeshLinkCoroutine;
    private Coroutine m_setDestCoroutine;
    private bool mb_jumping;
    private bool mb_canMove;
    private bool mb_checkAnimRun;
    private bool mb_forceAnimatorUpdate;
    private bool mb_playUturn;
    /// <summary>
    /// True while idle. It starts true so the first SetDestination is treated as a start from rest
    /// and plays the start animation at once.
    /// </summary>
    private bool mb_reachedDest = true;
    private bool mb_navigationStarted;
    /// <summary>
    /// Request raised by CancelDestination and consumed by UpdateNavMeshAgent in the same or next
    /// Update.
    /// </summary>
    private bool mb_disableNavMeshAgent;
    /// <summary>
    /// True while the path is partial and the agent already stands at its end, waiting for the
    /// destination to become reachable.
    /// </summary>
    private bool mb_waitReachableDest;
    /// <summary>
    /// Seconds spent waiting on an unreachable destination. UpdateNavigation gives up once this
    /// exceeds m_config.m_unreachableDestTimeOut.
    /// </summary>
    private float m_unreachableDestTimeOut;
    [NonSerialized]
    public bool mb_unreachableDest;
    /// <summary>
    /// Constant.Vector3.invalid means no look-at target. UpdateNavigation checks x for infinity to
    /// tell the two cases apart.
    /// </summary>
    private Vector3 m_desiredLookAtPos = Constant.Vector3.invalid;
    private Vector3 m_targetTurnDir = Constant.Vector3.invalid;
    private float m_stuckTimer;
    private float m_notNavigatingTimer;
    private float m_navigationStuckTimer;
    /// <summary>
    /// Holds a Time.frameCount value, not a time, so invalid-path refreshes are spaced in frames.
    /// </summary>
    private float m_pathInvalidLastRefresh;
    /// <summary>
    /// True between a successful SetDestination and the agent reporting a path. This keeps
    /// UpdateNavigation from stopping while the path is still being computed.
    /// </summary>
    private bool mb_computingPath;

    private RuntimeAnimatorController m_curAnimController;
    private AnimControllerOverrideEvent m_animControllerEvent;

    [NonSerialized]
    public int m_occlusion;
    [NonSerialized]
    public bool m_isLooked;
    [NonSerialized]
    public float m_isLookedTimer;
    [NonSerialized]
    public float m_isNotLookedTimer;
    /// <summary>
    /// Cooldown for PlayCoucou, counted down in UpdateAnimParams.
    /// </summary>
    [NonSerialized]
    public float m_coucouRemainingTime;
    /// <summary>
    /// Seconds since the last accepted hit. It grows in UpdateAnimParams and resets in OnHitEvent.
    /// </summary>
    [NonSerialized]
    public float m_notHitTimer;
    [NonSerialized]
    public bool mb_immuneHit;
    [NonSerialized]
    public bool mb_immuneCoucou;
    [NonSerialized]
    public bool m_skipStartRun;

    private FXLauncher m_fxLauncher;
    private Vector3 m_initPosition;
    private Quaternion m_initRotation;

    [HideInInspector]
    public Renderer[] m_skins;
    private Coroutine m_quickBlendCoroutine;
    /// <summary>
    /// While true, respawn checks are skipped and the stuck timer is held at zero.
    /// </summary>
    [NonSerialized]
    public bool mb_skipUpdateRespawn = true;

    /// <summary>
    /// base.Awake runs first. Then the carry helper gets its references, the starting controller is
    /// recorded for UpdateAnimController to compare against, and the player transforms are copied
    /// from the scene blackboard so behaviour logic can read them locally.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        m_carriedObjManager.m_animRefs = m_animRefs;
        m_curAnimController = m_animator.runtimeAnimatorController;
        m_blackboard.SetValue("Controller", this);
        m_blackboard.SetValue("PlayerPos", SceneController.Instance.m_blackBoard.GetValue<Transform>("PlayerPos"));
        m_blackboard.SetValue("PlayerHand", SceneController.Instance.m_blackBoard.GetValue<Transform>("PlayerHand"));
    }

    // Use this for initialization
    private void Start()
    {
        // The agent only plans. This class moves the transform itself, which is why spawn and
        // OnTeleport must Warp the agent to keep the two in sync.
        m_navMeshAgent.updatePosition = false;
        m_navMeshAgent.updateRotation = false;
        // Fallback respawn pose, used when the scene has no spawner.
        m_initPosition = m_transform.position;
        m_initRotation = m_transform.rotation;

        // Every registration here has a matching removal in OnDestroy.
        RegisterListener<AnimEvent>(OnAnimEvent);
        RegisterListener<GiveEvent>(OnGiveEvent);
        RegisterListener<WwiseEvent>(OnWwiseEvent);
        RegisterListener<FXEvent>(OnFXEvent);
        RegisterListener<HitEvent>(OnHitEvent);
        // CornHitEvent is routed to the same handler as HitEvent.
        RegisterListener<CornHitEvent>(OnHitEvent);
        RegisterListener<CoucouEvent>(OnCoucouEvent);

        EventManager.Instance.RegisterListener<GrabEvent>(OnGrabEventBroadcast);
        EventManager.Instance.RegisterListener<GiantEvent>(OnGiantEventBroadcast);

        m_VRInteractiveItem.OnOver += OnOver;
        m_VRInteractiveItem.OnOut += OnOut;

        itemTeleportGun.OnTeleportToWaypointEvent += OnTeleport;

        // Buffers for UpdateAnimController's snapshot, sized from the controller present at Start.
        m_layerInfo = new AnimatorStateInfo[m_animator.layerCount];
        m_animatorParams = new AnimatorParamData[m_animator.parameterCount];
        // FX can be spawned at the root or at the head bone.
        m_fxLauncher = new FXLauncher(new UnityEngine.Transform[]{m_transform, m_animRefs.m_headBone});

        m_animControllerEvent = new AnimControllerOverrideEvent(gameObject, m_curAnimController);

    }

    private void OnDestroy()
    {
        UnregisterListener<AnimEvent>(OnAnimEvent);
        UnregisterListener<GiveEvent>(OnGiveEvent);
        UnregisterListener<WwiseEvent>(OnWwiseEvent);
        UnregisterListener<FXEvent>(OnFXEvent);
        UnregisterListener<HitEvent>(OnHitEvent);
        UnregisterListener<CornHitEvent>(OnHitEvent);
        UnregisterListener<CoucouEvent>(OnCoucouEvent);

        EventManager.Instance.UnregisterListener<GrabEvent>(OnGrabEventBroadcast);
        EventManager.Instance.UnregisterListener<GiantEvent>(OnGiantEventBroadcast);

        m_VRInteractiveItem.OnOver -= OnOver;
        m_VRInteractiveItem.OnOut -= OnOut;

        itemTeleportGun.OnTeleportToWaypointEvent -= OnTeleport;
    }
    
    public void OnEnable()
    {
        if (SceneController.Instance != null)
        {
            SceneController.Instance.RegisterRabbid(this);
        }
    }

    public void OnDisable()
    {
        // Stops the running yell sound so it does not keep playing on a disabled object.
        AkSoundEngine.PostEvent("Stop_Vox_Rabbid_Yell_Run", gameObject);

        if (SceneController.Instance != null)
        {
            SceneController.Instance.UnregisterRabbid(this);
        }
    }

    private void OnOver()
    {
        m_isLooked = true;
    }

    private void OnOut()
    {
        m_isLooked = false;
    }

    /// <summary>
    /// Order matters: navigation sets mb_canMove and mb_reachedDest before UpdateAnimParams pushes
    /// them to the animator, and UpdateNavMeshAgent consumes CancelDestination's request after
    /// navigation may have raised it this frame.
    /// </summary>
    private void Update()
    {
        UpdateUturn();
        UpdateNavigation();
        UpdateAnimController();
        UpdateAnimParams();
        UpdatePlayerConnection();
        // When requested, evaluates the animator with zero delta so parameter changes made above
        // apply in this frame.
        if (mb_forceAnimatorUpdate)
        {
            m_animator.Update(0.0f);
            mb_forceAnimatorUpdate = false;
        }

        UpdateNavMeshAgent();
        UpdateRespawn();
    }

    /// <summary>
    /// Respawns at the first scene spawner, or at the initial pose if there is none. Any of three
    /// conditions triggers it: the camera is beyond m_camMaxDistRespawn (compared squared, so a
    /// limit of 30 tests against 900), the NPC has fallen below m_absRespawnPosition, or it has
    /// been slow for longer than m_stuckTimeMax with no navmesh within 1 unit.
    /// </summary>
    private void UpdateRespawn()
    {
        if (mb_skipUpdateRespawn)
        {
            m_stuckTimer = 0f;
            return;
        }
        Vector3 respawnPos = m_initPosition;
        Quaternion respawnRot = m_initRotation;
        if (SceneController.Instance.m_SpawnerList.Count > 0)
        {
            Transform spawner = SceneController.Instance.m_SpawnerList[0];
            respawnPos = spawner.position;
            respawnRot = spawner.rotation;
        }

        if ((Camera.main.transform.position - m_transform.position).sqrMagnitude > m_config.m_camMaxDistRespawn * m_config.m_camMaxDistRespawn)
        {
            spawn(respawnPos, respawnRot);
            return;
        }

        if (m_transform.position.y < m_config.m_absRespawnPosition)
        {
            spawn(respawnPos, respawnRot);
            return;
        }

        // m_stopVelocityMin is compared with the squared speed, so a value of 0.01 means moving
        // slower than 0.1 units per second.
        if (m_rigidBody.velocity.sqrMagnitude < m_config.m_stopVelocityMin)
        {
            m_stuckTimer += Time.deltaTime;
            NavMeshHit outHit;
            if (IsStuck() && !isNearNavmesh(out outHit))
                spawn(respawnPos, respawnRot);
        }
        else
        {
            m_stuckTimer = 0f;
        }
    }

    public bool isNearNavmesh(out NavMeshHit _hitpoint)
    {
        // Searches for navmesh within a 1 unit radius in all areas.
        return NavMesh.SamplePosition(m_transform.position, out _hitpoint, 1f, NavMesh.AllAreas);
    }

    /// <summary>
    /// Sets the transform, then warps the agent to the same point because the agent does not follow
    /// the transform on its own. Then it clears the stuck timer and broadcasts OnSpawnEvent.
    /// </summary>
    private void spawn(Vector3 _position, Quaternion _rotation)
    {
        transform.position = _position;
        transform.rotation = _rotation;
        m_navMeshAgent.Warp(_position);
        m_stuckTimer = 0;

        OnSpawnEvent onSpawnEvent = new OnSpawnEvent(gameObject);
        EventManager.Instance.SendEvent(onSpawnEvent);
    }

    public bool IsStuck()
    {
        return m_stuckTimer > m_config.m_stuckTimeMax;
    }

    /// <summary>
    /// Always makes the NPC look at the camera. Give targets are set only while something is
    /// carried.
    /// </summary>
    public void BringObjectToPlayer()
    {
        m_blackboard.SetValue("LookAtTarget", Camera.main.transform);
        if (m_blackboard.GetValue<GameObject>("CarriedObject"))
        {
            m_blackboard.SetValue("GiveTarget", m_blackboard.GetValue<Transform>("PlayerPos"));
            m_blackboard.SetValue("GiveTargetHand", m_blackboard.GetValue<Transform>("PlayerHand"));
        }
    }

    /// <summary>
    /// Acts only on the transition to connected, so the per-frame calls from UpdatePlayerConnection
    /// do not reset the targets again.
    /// </summary>
    public void ConnectToPlayer()
    {
        if ( ! m_blackboard.GetValue<bool>("Connected") )
        {
            m_blackboard.SetValue("Connected", true);
            BringObjectToPlayer();
        }
    }

    /// <summary>
    /// Connects without give targets and marks the connection as short.
    /// </summary>
    public void QuickConnectToPlayer()
    {
        if ( ! m_blackboard.GetValue<bool>("Connected") )
        {
            m_blackboard.SetValue("Connected", true);
            m_blackboard.SetValue("ShortConnection", true);
            m_blackboard.SetValue("LookAtTarget", Camera.main.transform);
        }
    }

    /// <summary>
    /// Clears all targets even when not connected. When look connection is enabled, it also resets
    /// the look timer so the player must look for the full limit again.
    /// </summary>
    public void DisconnectFromPlayer()
    {
        if ( m_blackboard.GetValue<bool>("Connected") ) {
            m_blackboard.SetValue("Connected", false);
            if (m_config.m_lookAtConnectionLimit != 0)
                m_isLookedTimer = 0;
        }
        m_blackboard.SetValue("LookAtTarget", null);
        m_blackboard.SetValue("GiveTarget", null);
        m_blackboard.SetValue("GiveTargetHand", null);
    }

    void OnDrawGizmos()
    {
    }

    /// <summary>
    /// With _updateDefault, the mask is recorded with NPC_PerfManager. It is applied to components
    /// only when NPC_PerfManager reports the NPC visible or _forceUpdate is set; otherwise
    /// m_componentActivityMask stays unchanged. The NavMeshAgent, FOV, FX and SoundDetector bits
    /// have no line here and take effect only where m_componentActivityMask is read.
    /// </summary>
    public void SetComponentActivityMask(ComponentActivityMask _mask, bool _forceUpdate = false, bool _updateDefault = true)
    {
        if (_updateDefault)
            NPC_PerfManager.RefreshDefaultMask(this, _mask);

        if (NPC_PerfManager.IsVisible(this) || _forceUpdate)
        {
            m_componentActivityMask = _mask;
            m_animator.enabled = ((_mask & ComponentActivityMask.Animator) != 0);
            m_LODGroup.enabled = ((_mask & ComponentActivityMask.Renderer) != 0);
            m_colliderObject.SetActive((_mask & ComponentActivityMask.Collider) != 0);
            // The Rigidbody bit controls collision detection, not whether the body is kinematic.
            m_rigidBody.detectCollisions = ((_mask & ComponentActivityMask.Rigidbody) != 0);
            m_VRInteractiveItem.gameObject.SetActive((_mask & ComponentActivityMask.VRInteractiveItem) != 0);
            m_lookAtComponent.enabled = ((_mask & ComponentActivityMask.LookAt) != 0);
            m_shadowComponent.enabled = ((_mask & ComponentActivityMask.Shadow) != 0);
            m_shadowComponent.m_blob.SetActive((_mask & ComponentActivityMask.Shadow) != 0);
        }
    }
    /// <summary>
    /// By default, returns the mask stored by NPC_PerfManager. With false, it returns the mask
    /// actually applied; the two differ when a mask was recorded while the NPC was not visible.
    /// </summary>
    public ComponentActivityMask GetComponentActivityMask(bool _getVisibleMask = true)
    {
        if (_getVisibleMask)
            return NPC_PerfManager.GetDefaultMask(this);
        else
            return m_componentActivityMask;
    }

    public bool IsGameObjectInFOV(GameObject _object)
    {
        if ((m_componentActivityMask & ComponentActivityMask.FOV) == 0)
            return false;

        return false;
    }
    /// <summary>
    /// Kinematic mode and root motion are switched together, so animation drives the body whenever
    /// physics does not.
    /// </summary>
    public void SetKinematic(bool _set)
    {
        m_rigidBody.isKinematic = _set;
        m_animator.applyRootMotion = _set;
    }

    public Vector3 GetDestination()
    {
        return m_navMeshAgent.destination;
    }

    public void SetDestination(Vector3 _dest)
    {
        SetDestination(_dest, Constant.Vector3.invalid);
    }

    /// <summary>
    /// Ignored while the NavMeshAgent bit is clear. The look-at point is always updated, but the
    /// path is restarted only if the destination moves more than 0.1 units (0.01 squared). The flag
    /// passed on tells UpdateDestination whether the NPC was at rest or waiting, so the start
    /// animation can play immediately.
    /// </summary>
    public void SetDestination(Vector3 _dest, Vector3 _desiredLookAtPos)
    {
        if ((m_componentActivityMask & ComponentActivityMask.NavMeshAgent) == 0)
            return;

        m_desiredLookAtPos = _desiredLookAtPos;
        if ((m_navMeshAgent.destination - _dest).sqrMagnitude > 0.01f)
        {
            if (m_setDestCoroutine != null)
                StopCoroutine(m_setDestCoroutine);
            m_navMeshObstacle.enabled = false;
            m_setDestCoroutine = StartCoroutine(UpdateDestination(_dest, mb_reachedDest || mb_waitReachableDest));
            mb_reachedDest = false;
        }
    }

    /// <summary>
    /// Waits one frame after SetDestination turned the obstacle off, then enables the agent and
    /// polls until it has a path. If the NPC started from rest, the start animation plays now.
    /// Otherwise mb_checkAnimRun defers it to UpdateNavigation, which fires it once the NPC may
    /// move. If SetDestination fails, only the handle is cleared.
    /// </summary>
    IEnumerator UpdateDestination(Vector3 _dest, bool _previouslyReachedPos)
    {
        yield return null;
        m_navMeshAgent.enabled = true;
        bool bValid = m_navMeshAgent.SetDestination(_dest);
        if (bValid)
        {
            mb_computingPath = true;
            while (!m_navMeshAgent.hasPath)
            {
                yield return null;
            }
            mb_computingPath = false;
            UpdateUnreachableDest();
            if (!mb_waitReachableDest)
            {
                if (_previouslyReachedPos)
                {
                    PlayNavigationAnim();
                    mb_checkAnimRun = false;
                }
                else
                    mb_checkAnimRun = true;
            }
        }
        m_setDestCoroutine = null;
    }

    /// <summary>
    /// Both branches fire StartMove. The difference is that an idle spell shorter than
    /// m_idleTimeToTriggerStartRun sets m_skipStartRun, which feeds DontJumpOnStart. For example,
    /// with a threshold of 1 s, 0.4 s idle skips the start jump. The run/sprint start marker clears
    /// the flag again.
    /// </summary>
    private void PlayNavigationAnim()
    {
        if (m_notNavigatingTimer > m_config.m_idleTimeToTriggerStartRun)
        {
            m_animator.SetTrigger(m_animConfig.PARAM_StartMove);
        }
        else
        {
            m_skipStartRun = true;
            m_animator.SetTrigger(m_animConfig.PARAM_StartMove);
        }
    }

    /// <summary>
    /// Clamps only from above to m_maxSpeed, and does nothing when there is no agent.
    /// </summary>
    public void SetSpeed(float _speed)
    {
        if ( ! m_navMeshAgent ) return;
        if ( _speed > m_config.m_maxSpeed )
            _speed = m_config.m_maxSpeed;
        m_navMeshAgent.speed = _speed;
    }

    /// <summary>
    /// With the NavMeshAgent bit clear, both agent and obstacle are off. Otherwise a pending
    /// CancelDestination request swaps the agent for the obstacle, but only if the NPC is still at
    /// rest; a SetDestination arriving in between clears mb_reachedDest and keeps the agent on.
    /// </summary>
    private void UpdateNavMeshAgent()
    {
        if ((m_componentActivityMask & ComponentActivityMask.NavMeshAgent) == 0)
        {
            m_navMeshAgent.enabled = false;
            m_navMeshObstacle.enabled = false;
            return;
        }

        if (mb_disableNavMeshAgent)
        {
            mb_disableNavMeshAgent = false;
            if (mb_reachedDest)
            {
                m_navMeshAgent.enabled = false;
                m_navMeshObstacle.enabled = true;
            }
        }
    }

    /// <summary>
    /// Stops the turn coroutine. The off-mesh-link coroutine is stopped only while no jump
    /// coroutine is held, so a jump in progress is not cut off. nextPosition is snapped back to the
    /// transform so the agent's simulated position does not lead the body. The agent/obstacle swap
    /// is left to UpdateNavMeshAgent.
    /// </summary>
    public void CancelDestination()
    {
        if (m_setDestCoroutine != null)
            StopCoroutine(m_setDestCoroutine);
        m_setDestCoroutine = null;

        if ( m_turnCoroutine != null )
            StopCoroutine(m_turnCoroutine);
        if ( m_jumpCoroutine == null && m_offMeshLinkCoroutine != null )
            StopCoroutine(m_offMeshLinkCoroutine);

        mb_reachedDest = true;
        mb_canMove = false;
        mb_jumping = false;
        if (m_navMeshAgent.isOnNavMesh)
        {
            m_navMeshAgent.ResetPath();
        }
        m_navMeshAgent.nextPosition = transform.position;
        m_unreachableDestTimeOut = 0f;
        mb_waitReachableDest = false;

        mb_disableNavMeshAgent = true;
    }

    // This function should be called to stop moving
    public void StopMoving()
    {
        if (m_navMeshAgent && m_navMeshAgent.enabled)
        {
            CancelDestination();
        }
    }

    /// <summary>
    /// True once the NPC has arrived or navigation was cancelled.
    /// </summary>
    public bool DestinationReached()
    {
        return mb_reachedDest;
    }

    /// <summary>
    /// One-shot reaction armed by TurnTowardsPos. It fires once the NPC is at rest, a turn
    /// coroutine is still held, and navigation animation is not running. With
    /// m_minAngleToTriggerTurn at -0.5, a target straight behind (dot -1) plays a turn, and the
    /// sign of the dot with transform.right picks the right or left clip. The flag is cleared
    /// either way.
    /// </summary>
    private void UpdateUturn()
    {
        if( ! mb_playUturn ) return;
        // When we have reached the destination and the u-turn is not stopped
        if( DestinationReached() && m_turnCoroutine != null && ! mb_navigationStarted )
        {
            // Only play u-turn if the target is significantly behind
            if( Vector3.Dot(m_targetTurnDir, transform.forward) <= m_config.m_minAngleToTriggerTurn )
            {
                m_animator.CrossFade( Vector3.Dot(m_targetTurnDir, transform.right) >= 0 ? m_animConfig.ANIM_TurnRight : m_animConfig.ANIM_TurnLeft, 0.2f );
            }
            mb_playUturn = false;
        }
    }

    /// <summary>
    /// Runs only with the agent enabled and a destination pending. If there is no path and none is
    /// being computed, the NPC stops. An invalid path is re-sampled at most every fourth frame.
    /// Entering an off-mesh link starts the jump coroutine once, because mb_jumping blocks a
    /// restart.
    /// </summary>
    private void UpdateNavigation()
    {
        if ((m_componentActivityMask & ComponentActivityMask.NavMeshAgent) == 0 || !m_navMeshAgent.enabled)
            return;
        if (mb_reachedDest)
            return;

        if (!m_navMeshAgent.hasPath && !mb_computingPath)
        {
            StopMoving();
            return;
        }
        if (m_navMeshAgent.pathStatus == NavMeshPathStatus.PathInvalid && m_setDestCoroutine == null && Time.frameCount - m_pathInvalidLastRefresh > 3)
        {
            m_pathInvalidLastRefresh = Time.frameCount;
            TryRestoreDestination();
        }

        if (m_navMeshAgent.isOnOffMeshLink && !mb_jumping)
        {
            if (m_offMeshLinkCoroutine != null)
                StopCoroutine(m_offMeshLinkCoroutine);
            m_offMeshLinkCoroutine = StartCoroutine(UpdateOffMeshLink());
        }

        if (! m_navMeshAgent.isOnOffMeshLink)
        {
            // Steering compares the horizontal offset to the agent's planned next position with
            // the current facing.
            Vector3 nextPosition = m_navMeshAgent.nextPosition;
            Vector3 deltaPosition = nextPosition - transform.position;
            deltaPosition.y = 0;
            if (deltaPosition.sqrMagnitude > 0.00001f)
            {
                // For example, 1.5 units left at speed 3 gives an ETA of 0.5 s. Within
                // m_rotateToTargetMaxETA, the NPC may move regardless of heading and turns toward
                // its look-at point or destination.
                float eta = m_navMeshAgent.remainingDistance / m_navMeshAgent.speed;
                bool shouldMakeException = eta <= m_config.m_rotateToTargetMaxETA;

                deltaPosition = deltaPosition.normalized;
                float dot = Vector3.Dot(deltaPosition, transform.forward);

                // Rotate towards destination
                if (shouldMakeException || dot >= m_config.m_maxSteeringAngle)
                {
                    // Agent will only move when it has correct direction
                    if (mb_canMove)
                    {
                        transform.position = nextPosition;
                        m_navMeshAgent.Resume();
                        if (mb_checkAnimRun)
                        {
                            PlayNavigationAnim();
                            mb_checkAnimRun = false;
                        }
                    }
                    else
                    {
                        m_navMeshAgent.Stop();
                    }
                }
                else
                {
                    m_navMeshAgent.Stop();
                }

                // Navigation steering takes over from any running turn.
                if (m_turnCoroutine != null)
                    StopCoroutine(m_turnCoroutine);

                if (shouldMakeException)
                {
                    Vector3 direction = !float.IsInfinity(m_desiredLookAtPos.x) ? m_desiredLookAtPos - transform.position : m_navMeshAgent.destination - transform.position;
                    // Agent angular speed is in degrees and is converted to radians here;
                    // m_config.m_angularSpeed is passed unconverted.
                    AIUtils.RotateAgentTowards(m_navMeshAgent, direction, m_navMeshAgent.angularSpeed * Mathf.Deg2Rad);
                }
                else
                    AIUtils.RotateAgentTowards(m_navMeshAgent, deltaPosition, m_config.m_angularSpeed);
            }
            else
            {
                // An offset under about 3 mm counts as no movement, so the agent just resumes.
                m_navMeshAgent.Resume();
            }

            UpdateUnreachableDest();
            UpdateNavigationStuck();

            // Arrival needs all three: within stopping distance, a complete path, and no path
            // still pending. The NPC also stops once waiting on an unreachable destination exceeds
            // its timeout.
            mb_reachedDest = m_navMeshAgent.remainingDistance < m_navMeshAgent.stoppingDistance &&
                m_navMeshAgent.pathStatus == NavMeshPathStatus.PathComplete &&
                !m_navMeshAgent.pathPending;

            if (mb_reachedDest || m_unreachableDestTimeOut > m_config.m_unreachableDestTimeOut)
            {
                StopMoving();
            }
        }
    }

    /// <summary>
    /// Snaps the destination to the nearest navmesh point within 1 unit. If there is none, the
    /// current destination is kept.
    /// </summary>
    private void TryRestoreDestination()
    {
        const float c_maxSampleDistance = 1.0f;
        NavMeshHit hit;
        if (NavMesh.SamplePosition(m_navMeshAgent.destination, out hit, c_maxSampleDistance, NavMesh.AllAreas))
        {
            m_navMeshAgent.SetDestination(hit.position);
        }
    }

    /// <summary>
    /// Counts time spent not allowed to move while still short of the destination. Past
    /// m_navigationStuckTimeMax, it retriggers the start animation so the marker that sets
    /// mb_canMove gets another chance.
    /// </summary>
    private void UpdateNavigationStuck()
    {
        if (!mb_canMove && !mb_reachedDest && !mb_unreachableDest && m_navMeshAgent.remainingDistance > m_navMeshAgent.stoppingDistance)
        {
            m_navigationStuckTimer += Time.deltaTime;
        }
        else
        {
            m_navigationStuckTimer = 0f;
        }

        if (m_navigationStuckTimer > m_config.m_navigationStuckTimeMax)
        {
            PlayNavigationAnim();
            m_navigationStuckTimer = 0;
        }
    }

    /// <summary>
    /// A destination counts as unreachable when the path is partial and no off-mesh link is current
    /// or next. Waiting, and its timeout, start only once the agent is at the partial path's end.
    /// When waiting ends, mb_checkAnimRun asks UpdateNavigation to replay the start animation.
    /// </summary>
    private void UpdateUnreachableDest()
    {
        mb_unreachableDest = (m_navMeshAgent.pathStatus == NavMeshPathStatus.PathPartial &&
                             !m_navMeshAgent.currentOffMeshLinkData.valid && !m_navMeshAgent.nextOffMeshLinkData.valid);

        bool bCachedWaitReachableDest = mb_waitReachableDest;
        if (mb_unreachableDest)
        {
            mb_waitReachableDest = m_navMeshAgent.remainingDistance <= m_navMeshAgent.stoppingDistance;
            if (mb_waitReachableDest)
            {
                m_unreachableDestTimeOut += Time.deltaTime;
            }
        }

        if (!mb_unreachableDest || !mb_waitReachableDest)
        {
            if (bCachedWaitReachableDest)
                mb_checkAnimRun = true;
            mb_waitReachableDest = false;
            m_unreachableDestTimeOut = 0f;
        }
    }

    /// <summary>
    /// ExitJump is reset from the previous link, and mb_jumping blocks a restart each frame. The
    /// agent's velocity is zeroed and the NPC turns toward the link first. The jump is skipped if
    /// the NPC arrived during the turn.
    /// </summary>
    IEnumerator UpdateOffMeshLink()
    {
        m_animator.ResetTrigger(m_animConfig.PARAM_ExitJump);
        mb_jumping = true;
        // Stop rabbid
        m_navMeshAgent.velocity = Constant.Vector3.zero;
        // Make the rabbid look in the path direction
        if (m_turnCoroutine != null)
            StopCoroutine(m_turnCoroutine);
        yield return StartCoroutine(AIUtils.TurnTowardsLink(m_navMeshAgent, m_config.m_angularSpeed));
        if (!mb_reachedDest)
        {
            OffMeshLinkData data = m_navMeshAgent.currentOffMeshLinkData;
            float offset = 0;
            // Links in area 2 add the OffMeshLinkOffset component's offset to the jump height.
            if (data.offMeshLink != null && data.offMeshLink.area == 2)
                offset = data.offMeshLink.GetComponent<OffMeshLinkOffset>().m_offset;

            m_animator.SetTrigger(m_animConfig.PARAM_StartJump);


            // An equal start and end height counts as a jump up.
            if (data.endPos.y - data.startPos.y >= 0f)
            {
                m_animator.SetTrigger(m_animConfig.PARAM_JumpUp);
                m_jumpCoroutine = StartCoroutine(AIUtils.JumpParabola(m_navMeshAgent, m_config.m_jumpHeight + offset, m_config.m_jumpDuration));
                yield return m_jumpCoroutine;
            }
            else
            {
                m_animator.SetTrigger(m_animConfig.PARAM_JumpDown);

                m_jumpCoroutine = StartCoroutine(AIUtils.JumpParabola(m_navMeshAgent, m_config.m_dropHeight + offset, m_config.m_dropDuration));
                yield return m_jumpCoroutine;
            }
        }


        // mb_canMove is cleared, so walking resumes only after the next run/sprint start marker.
        // Arrival is recomputed here, and it also requires the agent to be on the navmesh.
        mb_canMove = false;
        if (m_navMeshAgent.enabled)
        {
            m_navMeshAgent.CompleteOffMeshLink();
        }

        mb_reachedDest = m_navMeshAgent.isOnNavMesh &&
            m_navMeshAgent.remainingDistance < m_navMeshAgent.stoppingDistance &&
            m_navMeshAgent.pathStatus == NavMeshPathStatus.PathComplete &&
            !m_navMeshAgent.pathPending;

        if (mb_reachedDest)
            StopMoving();

        // Reset states
        mb_jumping = false;

        // ExitJump is held for one frame, then reset.
        m_animator.SetTrigger(m_animConfig.PARAM_ExitJump);
        yield return null;
        m_animator.ResetTrigger(m_animConfig.PARAM_ExitJump);
    }

    /// <summary>
    /// Does nothing when already facing _pos. Otherwise it records the turn direction and arms
    /// mb_playUturn for UpdateUturn.
    /// </summary>
    public void TurnTowardsPos(Vector3 _pos)
    {
        Vector3 targetTurnDir;
        if (!AIUtils.IsTurnedTowards(m_navMeshAgent, _pos, out targetTurnDir))
        {
            if (m_turnCoroutine != null)
                StopCoroutine(m_turnCoroutine);
            m_targetTurnDir = targetTurnDir;
            mb_playUturn = true;
            m_turnCoroutine = StartCoroutine(AIUtils.TurnTowardsPos(m_navMeshAgent, _pos, m_config.m_angularSpeed));
        }
    }

    public void QuickBlendToTarget(Vector3 _targetDir)
    {
        if (m_quickBlendCoroutine != null)
            StopCoroutine(m_quickBlendCoroutine);
        m_quickBlendCoroutine = StartCoroutine(QuickBlendToTargetCor(_targetDir));
    }

    /// <summary>
    /// i runs from 1 to 7, so the first frame uses t = 1/7 (about 0.14) and the seventh lands
    /// exactly on _targetDir.
    /// </summary>
    public IEnumerator QuickBlendToTargetCor(Vector3 _targetDir)
    {
        Vector3 initForward = m_transform.forward;
        float i = 1;
        while (i <= c_quickBlendFrames)
        {
            m_transform.forward = Vector3.Lerp(initForward, _targetDir, i / c_quickBlendFrames);
            yield return null;
            ++i;
        }
        m_quickBlendCoroutine = null;
    }

    /// <summary>
    /// The idle timer feeds PlayNavigationAnim. Moving is true only when the marker allowed
    /// movement, the NPC has not arrived, and it is not waiting on an unreachable destination. The
    /// coucou cooldown and the not-hit timer also advance here, so they pause while the Animator
    /// bit is off.
    /// </summary>
    private void UpdateAnimParams()
    {
        if ((m_componentActivityMask & ComponentActivityMask.Animator) == 0)
            return;

        if (!mb_navigationStarted)
            m_notNavigatingTimer += Time.deltaTime;
        else
            m_notNavigatingTimer = 0f;

        m_animator.SetBool(m_animConfig.PARAM_Moving, mb_canMove && !mb_reachedDest && !mb_waitReachableDest );
        m_animator.SetFloat(m_animConfig.PARAM_Speed, m_navMeshAgent.velocity.magnitude);
        m_animator.SetFloat(m_animConfig.PARAM_TargetSpeed, m_navMeshAgent.speed );
        m_animator.SetBool(m_animConfig.PARAM_DontJumpOnStart, m_skipStartRun);
        m_animator.SetBool(m_animConfig.PARAM_DestinationReached, mb_reachedDest);

        if (m_coucouRemainingTime > 0)
            m_coucouRemainingTime -= Time.deltaTime;

        bool bGiantPlayer = m_blackboard.GetValue<bool>("GiantPlayer");
        m_animator.SetBool(m_animConfig.PARAM_GiantPlayer, bGiantPlayer);

        m_notHitTimer += Time.deltaTime;
    }

    /// <summary>
    /// Chooses the override controller: Code for a carried tool, Carrying for any other carried
    /// object, Default otherwise. A swap is postponed while any layer is in transition and retried
    /// next frame. Because replacing the controller resets the animator, the state, normalized
    /// time, layer weights and parameters are saved first and restored after.
    /// </summary>
    private void UpdateAnimController()
    {
        if ((m_componentActivityMask & ComponentActivityMask.Animator) == 0)
            return;

        RuntimeAnimatorController newController = m_animConfig.m_overrideControllers.Default;

        GameObject carriedObject = m_blackboard.GetValue<GameObject>("CarriedObject");
        if (carriedObject && AIUtils.IsTool(carriedObject))
        {
            newController = m_animConfig.m_overrideControllers.Code;
        }
        else if (carriedObject != null)
        {
            newController = m_animConfig.m_overrideControllers.Carrying;
        }
        if (newController != m_curAnimController)
        {
            for (int i = 0; i < m_animator.layerCount; ++i)
            {
                if (m_animator.IsInTransition(i))
                    return;
            }
            
            // Update animator and store the states
            m_animator.Update(0.0f);

            m_layerWeights = new float[m_animator.layerCount];
            for (int i = 0; i < m_animator.layerCount; ++i)
            {
                m_layerInfo[i] = m_animator.GetCurrentAnimatorStateInfo(i);
                m_layerWeights[i] = m_animator.GetLayerWeight(i);
            }
            for (int i = 0; i < m_animatorParams.Length; ++i)
            {
                AnimatorControllerParameter param = m_animator.GetParameter(i);
                m_animatorParams[i].m_name = param.nameHash;
                m_animatorParams[i].m_type = param.type;
                switch (param.type)
                {
                    case AnimatorControllerParameterType.Bool:
                        {
                            m_animatorParams[i].m_boolValue = m_animator.GetBool(param.nameHash);
                            break;
                        }
                    case AnimatorControllerParameterType.Float:
                        {
                            m_animatorParams[i].m_floatValue = m_animator.GetFloat(param.nameHash);
                            break;
                        }
                    case AnimatorControllerParameterType.Int:
                        {
                            m_animatorParams[i].m_intValue = m_animator.GetInteger(param.nameHash);
                            break;
                        }
                    case AnimatorControllerParameterType.Trigger:
                        {
                            m_animatorParams[i].m_boolValue = m_animator.GetBool(param.nameHash);
                            break;
                        }
                }
            }

            // Change controller
            m_animator.runtimeAnimatorController = newController;
            m_curAnimController = newController;
            // Set the current animator controller transition on the whole stack
            m_animControllerEvent.m_newController = m_curAnimController;
            m_animControllerEvent.mb_received = false;
            m_gameplayEventSystem.SendEvent(m_animControllerEvent);

            // Restore parameters data
            for (int i = 0; i < m_animator.layerCount; ++i)
            {
                m_animator.SetLayerWeight(i, m_layerWeights[i]);
                // Resumes each layer's state at the same normalized time under the new controller.
                m_animator.Play(m_layerInfo[i].fullPathHash, i, m_layerInfo[i].normalizedTime);
            }
            for (int i = 0; i < m_animatorParams.Length; ++i)
            {
                AnimatorParamData param = m_animatorParams[i];
                switch (param.m_type)
                {
                    case AnimatorControllerParameterType.Bool:
                        {
                            m_animator.SetBool(param.m_name, param.m_boolValue);
                            break;
                        }
                    case AnimatorControllerParameterType.Float:
                        {
                            m_animator.SetFloat(param.m_name, param.m_floatValue);
                            break;
                        }
                    case AnimatorControllerParameterType.Int:
                        {
                            m_animator.SetInteger(param.m_name, param.m_intValue);
                            break;
                        }
                    case AnimatorControllerParameterType.Trigger:
                        {
                            // Triggers are re-fired only if they were still pending at snapshot
                            // time.
                            if (param.m_boolValue)
                                m_animator.SetTrigger(param.m_name);
                            break;
                        }
                }
            }
        }
    }

    /// <summary>
    /// Grabs the blackboard's TargetObject using a pivot found among its children. Returns false
    /// when there is no target.
    /// </summary>
    public bool GrabStart()
    {
        Transform target = m_blackboard.GetValue<Transform>("TargetObject");
        if (target != null)
        {
            Transform pivot = AIUtils.FindPivotInChildren(target);
            GameObject targetObj = target.gameObject;
            return GrabStart(targetObj, pivot);
        }
        return false;
    }

    /// <summary>
    /// The object's rigidbody is made kinematic so physics does not fight the carry. GrabEvent goes
    /// both to the object's own event system and globally. Swapping TargetObject for CarriedObject
    /// makes UpdateAnimController pick a carrying controller.
    /// </summary>
    public bool GrabStart(GameObject _targetObj, Transform _pivot)
    {
        if (_targetObj == null)
            return false;
        Transform target = _targetObj.transform;
        m_carriedObjManager.Init(target, _pivot);
        Rigidbody rigidbody = _targetObj.GetComponent<Rigidbody>();
        if ( rigidbody )
            rigidbody.isKinematic = true;

        GrabEvent grabEvent = new GrabEvent(gameObject, _targetObj, true);
        GameplayEventSystem splineCtrl = _targetObj.GetComponent<GameplayEventSystem>();
        if (splineCtrl)
            splineCtrl.SendEvent(grabEvent);
        EventManager.Instance.SendEvent(grabEvent);
        m_blackboard.SetValue("TargetObject", null);
        m_blackboard.SetValue("CarriedObject", _targetObj);

        var ingredient = _targetObj.GetComponent<MallMiniGame.Ingredient>();
        if (ingredient != null)
        {
            ingredient.CatchByRabbid(this);
        }

        return true;
    }
    /// <summary>
    /// Does nothing when nothing is carried. It unparents the object and stops the carry helper,
    /// and re-enables physics only when asked.
    /// </summary>
    public void RemoveCarriedObject(bool _resetKinematic = false)
    {
        GameObject carriedObject = m_blackboard.GetValue<GameObject>("CarriedObject");
        if (carriedObject)
        {
            if (_resetKinematic)
            {
                Rigidbody rigidbody = carriedObject.GetComponent<Rigidbody>();
                if (rigidbody)
                    rigidbody.isKinematic = false;
            }
            m_blackboard.SetValue("CarriedObject", null);
            m_carriedObjManager.m_enabled = false;
            carriedObject.transform.parent = null;
        }
    }

    /// <summary>
    /// LateUpdate runs after the animator has posed the frame, so the carried object follows the
    /// current pose.
    /// </summary>
    private void LateUpdate()
    {
        if(m_carriedObjManager.m_enabled)
            m_carriedObjManager.OnLateUpdate();
    }

    /// <summary>
    /// Run/sprint start markers permit movement. Navigation start/stop feeds the idle timer and
    /// UpdateUturn. A sprint start also reaches the final branch, so the yell plays unless fleeing.
    /// </summary>
    private void OnAnimEvent(GameplayEvent _event)
    {
        AnimEvent animEvent = (AnimEvent)_event;
        if (animEvent.m_eventHash == m_animConfig.MRK_Run_Start ||
            animEvent.m_eventHash == m_animConfig.MRK_Sprint_Start)
        {
            mb_canMove = true;
            m_skipStartRun = false;
        }

        if (animEvent.m_eventHash == m_animConfig.MRK_Navigation_Start)
        {
            mb_navigationStarted = true;
        }
        else if (animEvent.m_eventHash == m_animConfig.MRK_Navigation_Stop)
        {
            mb_navigationStarted = false;
        }
        else if (animEvent.m_eventHash == m_animConfig.MRK_Grab_Stop && m_giveEvent != null)
        {
            m_giveEvent.mb_grabbed = true;
        }
        else if (animEvent.m_eventHash == m_animConfig.MRK_Throw_Stop)
        {
            // The throw impulse follows the carry helper's direction, scaled by m_dropObjForce,
            // and a release GrabEvent is broadcast.
            GameObject carriedObject = m_blackboard.GetValue<GameObject>("CarriedObject");
            if (carriedObject)
            {
                RemoveCarriedObject(true);
                Rigidbody rigidbody = carriedObject.GetComponent<Rigidbody>();
                if (rigidbody)
                    rigidbody.AddForce(m_carriedObjManager.m_direction.normalized * m_config.m_dropObjForce, ForceMode.Impulse);

                GrabEvent grabEvent = new GrabEvent(gameObject, carriedObject, false);

                EventManager.Instance.SendEvent(grabEvent);
            }
        }
        else if (!m_blackboard.GetValue<bool>("Flee"))
        {
            if (animEvent.m_eventHash == m_animConfig.MRK_Sprint_Start)
            {
                AkSoundEngine.PostEvent("Play_Vox_Rabbid_Yell_Run", gameObject);
            }
            else if (animEvent.m_eventHash == m_animConfig.MRK_Sprint_Stop)
            {
                AkSoundEngine.PostEvent("Stop_Vox_Rabbid_Yell_Run", gameObject);
            }
        }
    }

    /// <summary>
    /// Handles three cases. First, someone takes the object this NPC carries: it is dropped without
    /// physics, and it is marked stolen if it was not being given and no mall mini-game runs.
    /// Second, another sender takes the object this NPC was heading for: the target is cleared.
    /// Third, this NPC itself is grabbed or released: the giant-grab triggers fire.
    /// </summary>
    private void OnGrabEventBroadcast(GameplayEvent _event)
    {
        GrabEvent grabEvent = (GrabEvent)_event;
        if (grabEvent.m_take && (grabEvent.m_grabbedObj == m_blackboard.GetValue<GameObject>("CarriedObject")))
        {
            if (m_blackboard.GetValue<Transform>("GiveTarget") == null && MallMiniGame.Mall.Instance == null)
            {
                m_blackboard.SetValue("CarriedObjectStolen", true);
            }
            m_blackboard.SetValue("GiveTarget", null);
            m_blackboard.SetValue("GiveTargetHand", null);
            RemoveCarriedObject(false);
        }
        else if (grabEvent.m_take && grabEvent.m_sender != gameObject && grabEvent.m_grabbedObj != null && grabEvent.m_grabbedObj.transform == m_blackboard.GetValue<Transform>("TargetObject"))
        {
            m_blackboard.SetValue("TargetObject", null);
        }
        else if (grabEvent.m_grabbedObj == gameObject)
        {
            if (grabEvent.m_take)
            {
                m_animator.ResetTrigger(m_animConfig.PARAM_StopGiantGrab);
                m_animator.SetTrigger(m_animConfig.PARAM_StartGiantGrab);
            }
            else
            {
                m_animator.SetTrigger(m_animConfig.PARAM_StopGiantGrab);
            }
        }
    }

    private void OnGiantEventBroadcast(GameplayEvent _event)
    {
        GiantEvent giantEvent = (GiantEvent)_event;
        if (giantEvent != null)
        {
            // Only the giant size sets the flag; any other size clears it.
            m_blackboard.SetValue("GiantPlayer", giantEvent.m_giantSize == GiantEvent.shrinkSize.giant);
        }
    }

    private void OnGiveEvent(GameplayEvent _event)
    {
        // The event is kept so the grab-stop marker can set mb_grabbed later.
        m_giveEvent = (GiveEvent)_event;
        if (m_giveEvent.m_giveObject != null)
        {
            m_blackboard.SetValue("TargetObject", m_giveEvent.m_giveObject.transform);
        }
    }

    private void OnFXEvent(GameplayEvent _event)
    {
        FXEvent fxEvent = _event as FXEvent;
        // Disabling is always honoured; enabling needs the FX bit.
        if (fxEvent.m_disable)
            m_fxLauncher.DisableFX(fxEvent);
        else if ((m_componentActivityMask & ComponentActivityMask.FX) != 0)  
            m_fxLauncher.EnableFX(fxEvent);
    }

    private void OnWwiseEvent(GameplayEvent _event)
    {
        WwiseEvent wwiseEvent = _event as WwiseEvent;
        // An ID of zero means none. The override ID is used only while the Code controller is
        // active, and the sound is posted at the event position chosen by m_posIndex.
        if ( wwiseEvent.m_eventOverrideID != 0 && m_animator.runtimeAnimatorController == m_animConfig.m_overrideControllers.Code)
            AkSoundEngine.PostEvent(wwiseEvent.m_eventOverrideID, m_animRefs.m_eventPositions[(int)wwiseEvent.m_posIndex].gameObject);
        else if ( wwiseEvent.m_eventID != 0)
            AkSoundEngine.PostEvent(wwiseEvent.m_eventID, m_animRefs.m_eventPositions[(int)wwiseEvent.m_posIndex].gameObject);
    }

    private void SetWwiseEvent(AnimationEvent animEvent)
    {
    }
    private void MRK_Swallow_Stop(AnimationEvent animEvent)
    { 
    }

    private void MRK_GrabObj_Start(AnimationEvent animEvent)
    {
    }

    private void MRK_Grab_Stop(AnimationEvent animEvent)
    {
        
    }

    private void MRK_Grab_Start(AnimationEvent animEvent)
    {
    }

    private void MRK_GrabObj_Stop(AnimationEvent animEvent)
    {
    }

    private void MRK_Shoot_Start(AnimationEvent animEvent)
    {
    }

    private void MRK_ShootChameleon_Start(AnimationEvent animEvent)
    {
    }

    private void MRK_Disappear_Start(AnimationEvent animEvent)
    {
    }

    /// <summary>
    /// Immune NPCs ignore hits completely. The event is stored before the HitRabbid check, so the
    /// latest hit is recorded even while already reacting.
    /// </summary>
    private void OnHitEvent(GameplayEvent _event)
    {
        if (mb_immuneHit)
            return;

        HitEvent hitEvent = (HitEvent)_event;
        m_blackboard.SetValue("HitEvent",hitEvent);
        
        if (m_blackboard.GetValue<bool>("HitRabbid"))
            return;

        // In the mall mini-game, a plunger hitting a non-code NPC only plays a line. A non-plunger
        // hit makes a code NPC flee once and goes no further.
        if (MallMiniGame.Mall.Instance != null)
        {
            if (hitEvent.m_hitType == HitEvent.HitType.Plunger && m_category != NPC_Category.RabbidCode)
            {
                MallMiniGame.Mall.Instance.PlaySentencePlungersNotOnRabbids();
                return;
            }
            else if (hitEvent.m_hitType != HitEvent.HitType.Plunger && m_category == NPC_Category.RabbidCode)
            {
                if (!m_blackboard.GetValue<bool>("Flee"))
                {
                    StopMoving();
                    Flee();
                }
                return;
            }
        }

        // The hit reaction itself is driven through the HitRabbid blackboard key.
        StopMoving();

        m_blackboard.SetValue("HitRabbid", true);
        m_notHitTimer = 0f;
    }

    /// <summary>
    /// Ignored when immune or while the player is giant.
    /// </summary>
    private void OnCoucouEvent(GameplayEvent _event)
    {
        if (mb_immuneCoucou)
            return;

        if (m_blackboard.GetValue<bool>("GiantPlayer"))
            return;

        StopMoving();
        m_blackboard.SetValue("Coucou", true);
    }

    public void Flee()
    {
        StopMoving();
        m_blackboard.SetValue("Flee", true);
    }

    /// <summary>
    /// In the mall mini-game, only code NPCs react. Every collision is forwarded locally.
    /// </summary>
    public void OnCollisionEnter(Collision col)
    {
        if (MallMiniGame.Mall.Instance != null && m_category != NPC_Category.RabbidCode)
            return;

        OnCollisionEvent collisionEvent = new OnCollisionEvent(col);
        m_gameplayEventSystem.SendEvent(collisionEvent);

        if (AIUtils.IsPlayerInteractive(col.gameObject.layer))
        {
            Vector3 colVelocity = Constant.Vector3.zero;
            if (col.rigidbody)
                colVelocity = col.rigidbody.velocity;

            // Both the impulse and the other body's speed must pass: with m_hitImpulseToFlee at 3,
            // an impulse of 4 qualifies only if the other body moves at 1 unit/s or more. A body
            // without a rigidbody counts as still and never qualifies.
            if (col.impulse.sqrMagnitude >= m_config.m_hitImpulseToFlee * m_config.m_hitImpulseToFlee && colVelocity.sqrMagnitude >= 1f)
            {
                AkSoundEngine.PostEvent("Play_Sfx_Rabbid_Hit_Gen", this.gameObject);
                FleeEvent fleeEvent = new FleeEvent(gameObject);
                m_gameplayEventSystem.SendEvent(fleeEvent);
                // The flee event and sound happen even when immune; only the Flee call is skipped.
                if (!mb_immuneHit)
                    Flee();
            }
        }
    }

    /// <summary>
    /// Exactly one of the two look timers grows each frame. A m_lookAtConnectionLimit of 0 disables
    /// look connection.
    /// </summary>
    private void UpdatePlayerConnection()
    {
        if (m_isLooked)
        {
            m_isLookedTimer += Time.deltaTime;
            m_isNotLookedTimer = 0;
        }
        else
        {
            m_isLookedTimer = 0;
            m_isNotLookedTimer += Time.deltaTime;
        }

        if (m_config.m_lookAtConnectionLimit != 0)
        {
            if (m_occlusion > 0)
                m_rabbidHead.radius = 0.1f;
            else
                m_rabbidHead.radius = ((Camera.main.transform.position - m_rabbidHead.transform.position).magnitude) * 0.25f;

            if (m_rabbidHead.radius < 0.1f)
                m_rabbidHead.radius = 0.1f;

            if (m_isLookedTimer > m_config.m_lookAtConnectionLimit)
            {
                ConnectToPlayer();
            }
        }

        // Both timers are published to the blackboard every frame for behaviour logic.
        m_blackboard.SetValue("IsLookedTimer", m_isLookedTimer);
        m_blackboard.SetValue("IsNotLookedTimer", m_isNotLookedTimer);
    }

    /// <summary>
    /// Blocked during the 0.5 s cooldown. The integer Random.Range(0, 2) returns 0 or 1, giving an
    /// even chance of waving left or right.
    /// </summary>
    public void PlayCoucou()
    {
        if ( m_coucouRemainingTime > 0 )
            return;
        TurnTowardsPos(Camera.main.transform.position);
        m_blackboard.SetValue("LookAtTarget", Camera.main.transform);
        if (UnityEngine.Random.Range(0, 2) % 2 == 0)
            m_animator.CrossFade(m_animConfig.ANIM_HelloLeft, 0.1f);
        else
            m_animator.CrossFade(m_animConfig.ANIM_HelloRight, 0.1f);
        m_coucouRemainingTime = 0.5f;
    }

    /// <summary>
    /// Acts only when the agent is enabled but has lost the navmesh. It snaps to navmesh within 2
    /// units, warps the agent there, and re-samples the destination if the NPC was still
    /// travelling.
    /// </summary>
    private void OnTeleport(GameObject _waypoint)
    {
        NavMeshHit outHit;
        if (
            m_navMeshAgent.enabled && 
            !m_navMeshAgent.isOnNavMesh &&
            NavMesh.SamplePosition(m_transform.position, out outHit, 2f, NavMesh.AllAreas)
            )
        {
            transform.position = outHit.position;
            m_navMeshAgent.Warp(outHit.position);
            if (!mb_reachedDest)
                TryRestoreDestination();
        }
    }
}
