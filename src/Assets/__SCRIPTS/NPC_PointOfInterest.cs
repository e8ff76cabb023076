/*
 * Marks a point an NPC can be sent to, claimed through a reserve, activate and deactivate cycle.
 * Start registers it with the scene controller and, when an NPC is preassigned, writes it to that
 * NPC's blackboard and reserves it. TryActivate succeeds only when IsAvailable holds: the object
 * is active, the point is enabled and idle, its cooldown has run out, it is unreserved or held by
 * the same NPC, and the category matches. While it is active, Update polls IsComplete and
 * deactivates the point, which releases the owner, clears the blackboard look target, starts the
 * cooldown and, after a completion, disables a non-repeatable point.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class NPC_PointOfInterest : MonoBehaviour {
    public enum Priority {
        PlungerItemFound = 0,
        Toy = 10,
        Plunger = 20,
        HighPriority = 1000,
        Default = int.MaxValue
    }

    public bool mb_enabled = true;
    public bool mb_repeatable = true;

    public float m_cooldown = 1f;

    public Priority m_priority = Priority.Default;

    public bool mb_moveToPOI = true;

    /// <summary>
    /// mb_complete is set through SetComplete; mb_interrupted is set when deactivation happens
    /// before completion and cleared on each activation.
    /// </summary>
    protected bool mb_complete, mb_interrupted;

    /// <summary>
    /// Non-null means the point is reserved: any other controller fails IsAvailable until
    /// deactivation or OnDisable clears it.
    /// </summary>
    public NPC_Controller m_npcController;
    public NPC_Category m_category = NPC_Category.NONE;

    public Transform m_lookAtTarget; // look at this object while going to it
    
    /// <summary>
    /// NonSerialized, so it starts true whatever the inspector or scene holds.
    /// </summary>
    [System.NonSerialized]
    public bool m_cancelByGiantMode = true;

    public float m_keepDistance = 0.1f;
    public float m_repathDelay = 2f;
    public float m_maxSampleDistance = 1f;
    public float m_moveSpeed = 3.5f;

    protected bool mb_resetLookAtTargetOnExit = true;
    public Transform m_moveToPOILookAtTarget; // look at this target when reaching the position specified by the poi

    public bool mb_usePOIRotation = false;//should we use the POI to rotate to the target rotation when we complete the POI
    public bool mb_usePOIPosition = false;//should we use the POI's position to move there or just move near it?

    [FormerlySerializedAs("mb_shouldNotCarry")]
    public bool mb_dropCarriedObject;//should we drop any object we carry when we arrive here?

    protected bool mb_active;
    /// <summary>
    /// Counts down in Update; IsAvailable needs it at 0 or below, and it can end slightly negative.
    /// </summary>
    protected float m_curCooldown;

    protected virtual void Start() {
        SceneController.Instance.RegisterPointOfInterest(this);

        if (mb_enabled && m_npcController) {
            m_npcController.m_blackboard.SetValue("PointOfInterest", transform);

            Reserve(m_npcController);
        }
    }

    /// <summary>
    /// Repeats OnDeactivate's release but skips the completion handling, so disabling an active
    /// point neither marks it interrupted nor disables a non-repeatable one.
    /// </summary>
    protected virtual void OnDisable() {
        if (mb_active) {
            if (mb_resetLookAtTargetOnExit) {
                ResetLookAtTarget();
            }
            m_npcController = null;
            m_curCooldown = m_cooldown;
        }
        mb_active = false;
    }

    protected virtual void Update() {
        if (mb_active) {
            UpdateActive();
        }

        if (m_curCooldown > 0) {
            m_curCooldown -= Time.deltaTime;
        }
    }


    #region public functions

    public void Enable() {
        mb_enabled = true;
    }

    public void Disable() {
        mb_enabled = false;
    }

    public bool IsActive() {
        return mb_active;
    }

    #endregion

    #region access/set

    public virtual bool NeedMoveToPOI(NPC_Controller _controller) {
        return mb_moveToPOI;
    }

    /// <summary>
    /// Checks activeSelf, so a point under an inactive parent still counts as available here.
    /// </summary>
    protected virtual bool IsAvailable() {
        return (gameObject.activeSelf && mb_enabled && !mb_active && m_curCooldown <= 0f);
    }

    public virtual bool IsAvailable(NPC_Controller _controller) {
        return (m_npcController == null || m_npcController == _controller) && IsAvailable() && MatchNPC(_controller);
    }

    public bool active {
        get { return mb_active; }
    }

    #endregion

    #region helper functions

    public void LookAtTarget () {
        if (m_lookAtTarget && m_npcController) {
            m_npcController.TurnTowardsPos(m_lookAtTarget.position);
            m_npcController.m_blackboard.SetValue("LookAtTarget", m_lookAtTarget);
        }
    }

    /// <summary>
    /// Clears the blackboard value only when this point has a look target set, and it clears
    /// whatever that value holds at the time.
    /// </summary>
    public void ResetLookAtTarget() {
        if (m_lookAtTarget || m_moveToPOILookAtTarget) {
            if (m_npcController) {
                m_npcController.m_blackboard.SetValue("LookAtTarget", null);
            }
        }
    }

    #endregion

    #region virtual/protected functions

    public virtual void Reserve(NPC_Controller _controller) {
        m_npcController = _controller;
    }

    public virtual bool TryReservation(NPC_Controller _controller) {
        if (IsAvailable(_controller)) {
            Reserve(_controller);
            return true;
        }else {
            return false;
        }
    }

    protected virtual void OnActivate() {
        LookAtTarget();
    }

    /// <summary>
    /// If the point is already active, IsAvailable fails but the return value is still true,
    /// whichever controller calls.
    /// </summary>
    public virtual bool TryActivate(NPC_Controller _controller) {
        if (IsAvailable(_controller)) {
            Reserve(_controller);

            mb_active = true;
            mb_complete = false;

            OnActivate();

            mb_interrupted = false;
        }
        return mb_active;
    }

    public virtual bool TryDeactivate() {
        if (mb_active) {
            OnDeactivate();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Example: a non-repeatable point deactivated after SetComplete becomes disabled; the same
    /// point deactivated before completion stays enabled, is marked interrupted and starts its
    /// cooldown.
    /// </summary>
    protected virtual void OnDeactivate() {
        if (mb_active) {
            mb_active = false;
            if (mb_resetLookAtTargetOnExit) {
                ResetLookAtTarget();
            }
            m_npcController = null;
            m_curCooldown = m_cooldown;
            if (mb_complete) {
                if (!mb_repeatable) {
                    mb_enabled = false;
                }
            }else {
                mb_interrupted = true;
            }
        }
    }

    protected virtual bool MatchNPC(NPC_Controller _controller) {
        // NONE on the point accepts every NPC category.
        return m_category == NPC_Category.NONE || _controller.m_category == m_category;
    }

    protected virtual void UpdateActive() {
        if (IsComplete()) {
            OnDeactivate();
            return;
        }
    }

    public void SetComplete() {
        mb_complete = true; 
    }

    protected virtual bool IsComplete() {
        // Disabling an active point counts as complete, so the next Update deactivates it.
        if (!mb_enabled) {
            return true;
        }

        return mb_complete;
    }

    #endregion
}
