/*
 * Drives the head, eye and head-tilt additive layers of an NPC's Animator so it looks at the
 * Transform read each frame from the blackboard variable LookAtTarget. Each Update first ramps the
 * head and eye layer weights toward 1 or 0, following flags that animation events flip through the
 * controller's listener. It then computes normalized times for horizontal and vertical head and
 * eye states, where 0.5 is the neutral pose, and plays those states at those times. Eyes are
 * updated only while the main camera is within maxCameraDistToUpdateEyes. The first OnEnable runs
 * before Start and only caches references; Start and later enables call Reinit, which registers
 * the listener that OnDisable removes.
 */
using UnityEngine;
using UnityEngine.Events;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using System.Collections;

public class NPC_LookAt : MonoBehaviour {
    #region const variables

    public const float c_horizontalNeckSpeed = 2f;
    public const float c_verticalNeckSpeed = -2f;

    #endregion

    #region config variables

    public EyeConfiguration m_config;

    #endregion

    #region local variables

    /// <summary>
    /// Set in Start so OnEnable can tell the first enable, which runs before Start and caches
    /// references, from later re-enables, which call Reinit.
    /// </summary>
    private bool mb_started = false;

    public float m_lerpWeightDuration = 1.5f;
    public float m_lookAtSpeed = 1f;
    /// <summary>
    /// Weight units per second for the head and eye layer ramps; at 1, a fade from 0 to 1 takes one
    /// second.
    /// </summary>
    public float m_wheightSpeed = 1f;
    /// <summary>
    /// Compared squared against the camera distance; with the default 8 the eyes update only while
    /// the squared distance is under 64.
    /// </summary>
    public float maxCameraDistToUpdateEyes = 8f;
    /// <summary>
    /// Scales the signed angle fraction for the eyes: a target 18 degrees to the right gives -0.1,
    /// and -0.1 * 1 * 5 + 0.5 = 0 at full eye weight.
    /// </summary>
    public float m_eyeMaxRatio = 5f;

    [HideInInspector, SerializeField]
    private Blackboard m_blackboard;
    [SerializeField, HideInInspector]
    private NPC_Controller m_controller;

    /// <summary>
    /// Flipped only by look-at animation events; UpdateWeights ramps the matching layer weight
    /// toward 1 while a flag is true and toward 0 while it is false.
    /// </summary>
    bool mb_headEnabled = true;
    bool mb_eyesEnabled = true;

    /// <summary>
    /// Upper bounds for the weight clamp; OnDisable and a distant camera set them to 0, which
    /// forces the weight to 0 on the next UpdateWeights.
    /// </summary>
    float m_maxEyeWeight = 1f;
    /// <summary>
    /// Normalized times of the blend states, ranging over 0..1 with 0.5 as centre; they persist
    /// across disable so OnEnable can replay them.
    /// </summary>
    float m_eyeH = 0.5f;
    float m_eyeV = 0.5f;

    float m_maxHeadWeight = 1f;
    float m_headH = 0.5f;
    float m_headV = 0.5f;

    float m_tiltHead = 0.5f;
    public AnimationCurve m_tiltByHeadWeight;

    /// <summary>
    /// Maps the vertical direction difference in head space straight to the eye vertical normalized
    /// time.
    /// </summary>
    public AnimationCurve m_eyeByYDiff;

    float m_chestWeight = 0f;
    float m_eyeWeight = 0f;
    float m_headWeight = 0f;

    float m_horizontalHeadConfig = 0.0f;
    float m_tiltWeight = 0f;

    /// <summary>
    /// Smoothed aim point that moves 20% of the way to the real target each frame, so it is
    /// frame-rate dependent.
    /// </summary>
    Vector3 m_targetLookAtPos;
    Vector3 m_headOffset;

    NPC_AnimReferences m_refs;
    RabbidAdditiveAnimations m_anims;

    Transform m_playerHead;

    Variable<Transform> m_lookAtTargetVar;
    Transform m_lookAtTarget;
    Transform m_curTarget;
    Transform m_lastTarget;

    /// <summary>
    /// Read once in Start; while true the head tilt is held at 0.5 instead of following the camera
    /// roll.
    /// </summary>
    bool m_mimic;

    #endregion

    #region init functions

    void Start() {
        // Update reads .value on this every frame with no null check, so the blackboard must
        // define a Transform variable named LookAtTarget.
        m_lookAtTargetVar = m_blackboard.GetVariable<Transform>("LookAtTarget");
        this.mb_started = true;
        this.Reinit();

        // Optional: when the variable is missing, m_mimic keeps its default of false.
        Variable<bool> mimicVar = m_blackboard.GetVariable<bool>("Mimic");
        if (mimicVar != null) {
            m_mimic = mimicVar.value;
        }
    }

    void OnEnable() {
        if (this.mb_started) {
            this.Reinit();
        }
        else {
            m_refs = m_controller.m_animRefs;
            m_anims = m_controller.m_animConfig.m_additiveAnims;
            // The main camera's transform counts as the player's head; head tilt runs only when
            // the look target is this same transform.
            m_playerHead = Camera.main.transform;
        }

        // Restores the caps that OnDisable set to 0 so the weights can ramp up again.
        m_maxEyeWeight = 1;
        m_maxHeadWeight = 1;

        // Replays the stored normalized times so the poses resume where they stopped instead of
        // jumping to the start of each state.
        m_controller.m_animator.Play(m_anims.m_tilt.m_hash, m_anims.m_tilt.m_layer, m_tiltHead);
        m_controller.m_animator.Play(m_anims.m_eyeH.m_hash, m_anims.m_eyeH.m_layer, m_eyeH);
        m_controller.m_animator.Play(m_anims.m_eyeV.m_hash, m_anims.m_eyeV.m_layer, m_eyeV);
        m_controller.m_animator.Play(m_anims.m_lookAtH.m_hash, m_anims.m_lookAtH.m_layer, m_headH);
        m_controller.m_animator.Play(m_anims.m_lookAtV.m_hash, m_anims.m_lookAtV.m_layer, m_headV);
    }

    void OnDisable() {
        this.m_controller.UnregisterListener<AnimEvent>(OnAnimEvent);

        // Calling UpdateWeights with both caps at 0 clamps the head and eye weights to 0 at once,
        // so the layers switch off this frame rather than fading out.
        this.SetTiltWeight(0);
        m_controller.m_animator.SetLayerWeight(m_anims.m_eyeAnim.m_layer, 0);
        m_maxEyeWeight = 0f;
        m_maxHeadWeight = 0f;
        UpdateWeights();
    }

    void Update() {
        m_lookAtTarget = m_lookAtTargetVar.value;

        this.UpdateWeights();

        // With the weight at 0 the head values relax toward centre; at speed 1 and 60 fps each
        // frame closes about 1.7% of the remaining gap.
        if (this.m_headWeight == 0f) {
            m_headH = Mathf.Lerp(m_headH, 0.5f, this.m_lookAtSpeed * Time.deltaTime);
            m_headV = Mathf.Lerp(m_headV, 0.5f, this.m_lookAtSpeed * Time.deltaTime);
        }

        if (this.m_eyeWeight == 0f){
            m_eyeH = Mathf.Lerp(m_eyeH, 0.5f, this.m_lookAtSpeed * Time.deltaTime);
            m_eyeV = Mathf.Lerp(m_eyeV, 0.5f, this.m_lookAtSpeed * Time.deltaTime);
        }

        // Stops once there is no target and the head is back at centre; tilt turns off and the eye
        // update is skipped for that frame.
        if (m_lookAtTarget == null && Mathf.Approximately(m_headH, 0.5f) && Mathf.Approximately(m_headV, 0.5f)) {
            SetTiltWeight(0f);
            return;
        }

        if (m_lookAtTarget != null)
            SetTiltWeight(1f);

        if (m_curTarget != m_lookAtTarget) {
            m_curTarget = m_lookAtTarget;
        }

        Vector3 targetPos;
        if (m_lookAtTarget)
            targetPos = m_lookAtTarget.position;
        else {
            // With no target, aims 5 units ahead of the head bone so the smoothed point drifts
            // back to straight ahead.
            targetPos = m_refs.m_headBone.position + m_refs.m_headBone.forward * 5.0f;
        }

        m_targetLookAtPos = Vector3.Lerp(m_targetLookAtPos, targetPos, 0.2f);

        UpdateHeadLookAt();

        var playerHeadPos = Camera.main.transform.position;
        // The squared comparison avoids a square root.
        if ((playerHeadPos - transform.position).sqrMagnitude < maxCameraDistToUpdateEyes * maxCameraDistToUpdateEyes) {
            UpdateEyesLookAt();
            m_maxEyeWeight = 1f;
        }
        else {
            // A far camera caps the eye weight at 0, so the next UpdateWeights zeroes it, and the
            // eye states are forced to centre.
            m_maxEyeWeight = 0f;
            m_controller.m_animator.Play(m_anims.m_eyeH.m_hash, m_anims.m_eyeH.m_layer, 0.5f);
            m_controller.m_animator.Play(m_anims.m_eyeV.m_hash, m_anims.m_eyeV.m_layer, 0.5f);
        }
    }

    /// <summary>
    /// Requires m_refs, which the first OnEnable caches; the listener registered here is removed in
    /// OnDisable.
    /// </summary>
    void Reinit() {
        m_targetLookAtPos = m_refs.m_headBone.position + m_refs.m_headBone.forward * 5.0f;
        this.m_controller.RegisterListener<AnimEvent>(OnAnimEvent);
    }

    #endregion

    #region weight functions

    /// <summary>
    /// Example: weight 0.98, delta 0.033, speed 1 gives 1.013, which the clamp cuts to 1; the !=
    /// checks then stop further stepping.
    /// </summary>
    void UpdateWeights() {
        float headWeight = this.m_headWeight;
        float eyesWeight = this.m_eyeWeight;

        if (this.mb_headEnabled && headWeight != 1.0f) {
            headWeight += Time.deltaTime * this.m_wheightSpeed;
        }
        else if (!this.mb_headEnabled && headWeight != 0.0f) {
            headWeight -= Time.deltaTime * this.m_wheightSpeed;
        }

        if (this.mb_eyesEnabled && eyesWeight != 1.0f) {
            eyesWeight += Time.deltaTime * this.m_wheightSpeed;
        }
        else if (!this.mb_eyesEnabled && eyesWeight != 0.0f) {
            eyesWeight -= Time.deltaTime * this.m_wheightSpeed;
            // Centres the eye values once the fade-out reaches 0, so the next fade-in starts from
            // neutral.
            if (eyesWeight <= 0f) {
                m_eyeH = 0.5f;
                m_eyeV = 0.5f;
            }
        }

        // Clamps to the caps, so a cap of 0 overrides any ramp; the setters then skip work when
        // the value is unchanged.
        headWeight = Mathf.Clamp(headWeight, 0.0f, m_maxHeadWeight);
        eyesWeight = Mathf.Clamp(eyesWeight, 0.0f, m_maxEyeWeight);

        SetEyeWeight(eyesWeight);
        SetHeadWeight(headWeight);
    }

    /// <summary>
    /// The horizontal and vertical head layers always share one weight.
    /// </summary>
    void SetHeadWeight(float _value) {
        if (m_headWeight == _value) {
            return;
        }

        m_headWeight = _value;
        m_controller.m_animator.SetLayerWeight(m_anims.m_lookAtH.m_layer, this.m_headWeight);
        m_controller.m_animator.SetLayerWeight(m_anims.m_lookAtV.m_layer, this.m_headWeight);
    }

    /// <summary>
    /// The horizontal, vertical and eye-anim layers all share one weight.
    /// </summary>
    void SetEyeWeight(float _value) {
        if (m_eyeWeight == _value) {
            return;
        }

        this.m_eyeWeight = _value;
        m_controller.m_animator.SetLayerWeight(m_anims.m_eyeH.m_layer, this.m_eyeWeight);
        m_controller.m_animator.SetLayerWeight(m_anims.m_eyeV.m_layer, this.m_eyeWeight);
        m_controller.m_animator.SetLayerWeight(m_anims.m_eyeAnim.m_layer, this.m_eyeWeight);
    }

    /// <summary>
    /// Called from outside: sets the chest layers to full weight and plays the states at the given
    /// normalized times; Update never changes them, so they hold until ResetChest.
    /// </summary>
    public void SetChest(float _horizontal, float _vertical) {
        this.SetChestWeight(1f);
        m_controller.m_animator.Play(m_anims.m_chestH.m_hash, m_anims.m_chestH.m_layer, _horizontal);
        m_controller.m_animator.Play(m_anims.m_chestV.m_hash, m_anims.m_chestV.m_layer, _vertical);
    }

    void SetChestWeight(float _weight) {
        m_chestWeight = _weight;
        m_controller.m_animator.SetLayerWeight(m_anims.m_chestH.m_layer, m_chestWeight);
        m_controller.m_animator.SetLayerWeight(m_anims.m_chestV.m_layer, m_chestWeight);
    }

    /// <summary>
    /// Only zeroes the chest layer weights and leaves the chest states as they were played.
    /// </summary>
    public void ResetChest() {
        this.SetChestWeight(0f);
    }

    #endregion

    #region main functions

    void SetTiltWeight(float _value) {
        if (m_tiltWeight == _value) {
            return;
        }

        m_tiltWeight = _value;
        m_controller.m_animator.SetLayerWeight(m_anims.m_tilt.m_layer, _value);
    }

    /// <summary>
    /// Returns the angle between two unit vectors as a fraction of pi: 0 for the same direction,
    /// 0.5 for perpendicular, 1 for opposite. The clamp keeps Acos valid when rounding pushes the
    /// dot product slightly past ±1.
    /// </summary>
    float GetPercentAngle(Vector3 from, Vector3 to) {
        return Mathf.Acos(Mathf.Clamp(Vector3.Dot(from, to), -1.0f, 1.0f)) / Mathf.PI;
    }

    void UpdateHeadLookAt() {
        if (m_headWeight == 0f)
            return;

        if (m_lookAtTarget) {
            // Rotates world vectors into the NPC root's local space so the yaw and pitch are
            // measured independently of its world facing.
            Quaternion invParent = Quaternion.Inverse(transform.rotation);

            var headPos = m_refs.m_headBone.position;
            headPos = invParent * headPos;

            var rootForward = m_refs.m_root.forward;
            rootForward = invParent * rootForward;

            Vector3 rootForwardFlat = rootForward;
            rootForwardFlat.y = 0;
            rootForwardFlat.Normalize();

            Vector3 rootRightHorizontal = m_refs.m_root.right;
            rootRightHorizontal = invParent * rootRightHorizontal;
            rootRightHorizontal.y = 0;

            Vector3 lookAtDirHor = m_targetLookAtPos - m_refs.m_headBone.position;
            lookAtDirHor = invParent * lookAtDirHor;
            lookAtDirHor.y = 0;
            lookAtDirHor.Normalize();

            // The angle itself is unsigned; the dot with the root's right vector sets the sign, so
            // a target on the right gives a negative value and moves the head time below 0.5.
            float horizontalPercent = GetPercentAngle(rootForwardFlat, lookAtDirHor);

            float sharpTurn = Vector3.Dot(rootRightHorizontal, lookAtDirHor);
            if (sharpTurn > 0) {
                horizontalPercent *= -1;
            }

            m_horizontalHeadConfig = m_config.m_eyesWeightByPercent.Evaluate(horizontalPercent);
            // The factors 2 and 0.5 cancel; for a target 45 degrees to the right, percent -0.25,
            // with weight 1 and a curve value of 1, newH = 0.25.
            float newH = (horizontalPercent * 2 * m_headWeight * m_horizontalHeadConfig * 0.5f) + 0.5f;

            m_headH = Mathf.Lerp(m_headH, newH, this.m_lookAtSpeed * Time.deltaTime);

            lookAtDirHor = m_targetLookAtPos - m_refs.m_headBone.position;
            lookAtDirHor = invParent * lookAtDirHor;
            lookAtDirHor.Normalize();

            Debug.DrawRay(m_refs.m_headBone.position, lookAtDirHor, Color.yellow);

            float headY = lookAtDirHor.y;
            float rootY = rootForward.y;
            float yDiff = (headY - rootY) * 0.5f;

            // (headY - rootY) * 0.5 * -2 equals rootY - headY; asin divided by pi limits the
            // offset to ±0.5. A target direction with y 0.5 against a flat root gives asin(-0.5) /
            // pi = -1/6, so newV is about 0.333.
            float newV = (Mathf.Asin(Mathf.Clamp(yDiff * -2, -1, 1)) / Mathf.PI) * m_headWeight + 0.5f;

            m_headV = Mathf.Lerp(m_headV, newV, this.m_lookAtSpeed * Time.deltaTime);
        }
        else {
            m_headH = Mathf.Lerp(m_headH, 0.5f, this.m_lookAtSpeed * Time.deltaTime);
            m_headV = Mathf.Lerp(m_headV, 0.5f, this.m_lookAtSpeed * Time.deltaTime);
        }

        // Tilt is driven only while looking at the camera, after the NPC has reached its
        // destination and with the head weight above 0.8.
        if (m_lookAtTarget == m_playerHead && m_controller.DestinationReached() && m_headWeight > 0.8f) {
            if (!m_mimic) {
                m_tiltHead = m_tiltByHeadWeight.Evaluate(m_headWeight);

                float tiltH = m_lookAtTarget.right.y;

                // The camera's right.y is its roll; with right.y 0.2 and a curve value of 1 the
                // tilt becomes 0.5 - 0.1 = 0.4, so the NPC tilts with the player's head.
                m_tiltHead = 0.5f + ((tiltH * -0.5f) * m_tiltHead);
            }
            else {
                m_tiltHead = 0.5f;
            }

            // Floors the tilt at the tilt state's m_secondFrame time.
            if (m_tiltHead < m_anims.m_tilt.m_secondFrame) {
                m_tiltHead = m_anims.m_tilt.m_secondFrame;
            }
        }
        else {
            // Otherwise the tilt relaxes toward 0.5 at a rate of deltaTime, independent of
            // m_lookAtSpeed.
            m_tiltHead = Mathf.Lerp(m_tiltHead, 0.5f, Time.deltaTime);
        }

        m_controller.m_animator.Play(m_anims.m_tilt.m_hash, m_anims.m_tilt.m_layer, m_tiltHead);
        m_controller.m_animator.Play(m_anims.m_lookAtH.m_hash, m_anims.m_lookAtH.m_layer, m_headH);
        m_controller.m_animator.Play(m_anims.m_lookAtV.m_hash, m_anims.m_lookAtV.m_layer, m_headV);
    }

    /// <summary>
    /// Uses the same method as the head, but in the head bone's own space, so the eyes cover the
    /// angle that remains after the head's current pose.
    /// </summary>
    void UpdateEyesLookAt() {
        if (m_lookAtTarget) {
            Quaternion invParent = Quaternion.Inverse(m_refs.m_headBone.rotation);

            var headFow = m_refs.m_headBone.forward;
            // Rotating the head's forward by its own inverse rotation gives Vector3.forward, and
            // the right vector likewise becomes Vector3.right, so playerY below is 0.
            headFow = invParent * headFow;

            Vector3 headFowFlat = headFow;
            headFowFlat.y = 0;
            headFowFlat.Normalize();

            Vector3 headRightHorizontal = m_refs.m_headBone.right;
            headRightHorizontal = invParent * headRightHorizontal;
            headRightHorizontal.y = 0;

            Vector3 lookAtDirHor = m_targetLookAtPos - m_refs.m_headBone.position;
            lookAtDirHor = invParent * lookAtDirHor;
            lookAtDirHor.y = 0;
            lookAtDirHor.Normalize();

            Debug.DrawLine(m_refs.m_headBone.position, m_targetLookAtPos, Color.red);
            float horizontalPercent = GetPercentAngle(headFowFlat, lookAtDirHor);

            float sharpTurn = Vector3.Dot(headRightHorizontal, lookAtDirHor);
            if (sharpTurn > 0) {
                horizontalPercent *= -1;
            }

            // Not smoothed, and scaled by the eye weight, so the eyes recentre as their layers
            // fade.
            m_eyeH = (horizontalPercent * m_eyeWeight * m_eyeMaxRatio) + 0.5f;

            lookAtDirHor = m_targetLookAtPos - m_refs.m_headBone.position;
            lookAtDirHor = invParent * lookAtDirHor;
            lookAtDirHor.Normalize();

            float headY = lookAtDirHor.y;
            float playerY = headFow.y;
            // The y component of the normalized direction in head space, from -1 (straight down)
            // to 1 (straight up), is fed to m_eyeByYDiff.
            float yDiff = (headY - playerY);

            m_eyeV = m_eyeByYDiff.Evaluate(yDiff);
        }
        else {
            m_eyeH = Mathf.Lerp(m_eyeH, 0.5f, this.m_lookAtSpeed * Time.deltaTime);
            m_eyeV = Mathf.Lerp(m_eyeV, 0.5f, this.m_lookAtSpeed * Time.deltaTime);
        }

        m_controller.m_animator.Play(m_anims.m_eyeH.m_hash, m_anims.m_eyeH.m_layer, m_eyeH);
        m_controller.m_animator.Play(m_anims.m_eyeV.m_hash, m_anims.m_eyeV.m_layer, m_eyeV);
    }

    #endregion

    #region animation event

    /// <summary>
    /// Assumes every event delivered here is an AnimEvent; only the four look-at markers pass the
    /// filter.
    /// </summary>
    void OnAnimEvent(GameplayEvent _event) {
        AnimEvent animEvent = (AnimEvent)_event;
        if (!this.IsLookAtEvent(animEvent.m_eventHash)) {
            return;
        }

        // While layer 0 is transitioning, a marker that belongs to the destination state is
        // deferred until that state is current, and a marker from any other state is dropped.
        if (this.m_controller.m_animator.IsInTransition(0)) {
            AnimatorStateInfo asi = this.m_controller.m_animator.GetNextAnimatorStateInfo(0);

            if (animEvent.m_animHash == asi.fullPathHash) {
                StartCoroutine(this.ResendEventAfterTransition(animEvent));
            }

            return;
        }

        // The general markers switch head and eyes together; the head-only markers change the head
        // flag and leave the eyes as they are.
        if (animEvent.m_eventHash == m_controller.m_animConfig.MRK_LookAt_Start || animEvent.m_eventHash == m_controller.m_animConfig.MRK_LookAt_Stop) {
            bool bStart = animEvent.m_eventHash == m_controller.m_animConfig.MRK_LookAt_Start;

            this.mb_headEnabled = bStart;
            this.mb_eyesEnabled = bStart;
        }
        else if (animEvent.m_eventHash == m_controller.m_animConfig.MRK_LookAtHead_Start || animEvent.m_eventHash == m_controller.m_animConfig.MRK_LookAtHead_Stop) {
            this.mb_headEnabled = animEvent.m_eventHash == m_controller.m_animConfig.MRK_LookAtHead_Start;
        }
    }

    private bool IsLookAtEvent(int _hash) {
        return _hash == m_controller.m_animConfig.MRK_LookAt_Start
            || _hash == m_controller.m_animConfig.MRK_LookAt_Stop
            || _hash == m_controller.m_animConfig.MRK_LookAtHead_Start
            || _hash == m_controller.m_animConfig.MRK_LookAtHead_Stop;
    }

    /// <summary>
    /// Polls once per frame until layer 0's current state is the event's state, then sends the
    /// event through OnAnimEvent again, where it is no longer in transition.
    /// </summary>
    IEnumerator ResendEventAfterTransition(AnimEvent _animEvent) {
        while (m_controller.m_animator.GetCurrentAnimatorStateInfo(0).fullPathHash != _animEvent.m_animHash) {
            yield return null;
        }

        this.OnAnimEvent(_animEvent);
    }

    #endregion

    #region animation events

    void MRK_DisableLookAt_Start(AnimationEvent animEvent) {
    }

    void MRK_DisableLookAt_Stop(AnimationEvent animEvent) {
    }

    void MRK_DisableHead_Start(AnimationEvent animEvent) {
    }

    void MRK_DisableHead_Stop(AnimationEvent animEvent) {
    }

    #endregion
}
