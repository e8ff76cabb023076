/*
 * Runs a point of interest where an NPC uses a tool to grab a target object. On activation the NPC
 * takes the tool if it carries nothing, the target returns to its initial pose, and DemoCoroutine
 * plays the sequence: first anim with an optional curve-driven jump, a wait for the grab event, a
 * pull of the target onto the tool pivot, a watch anim while looking at the camera, then a third
 * anim until a stop event drops the target. The NPC's animation events set and clear m_grabbed.
 * Deactivation stops every coroutine, frees the target if unfinished, respawns it with disappear
 * and appear effects, and moves the NPC back to its pre-jump spot.
 */
using UnityEngine;
using System.Collections;

public class POI_Demo_GrabTool : POI_AnimSequence
{
#region variables
    public Transform m_target;
    public Rigidbody m_targetRigidbody;
    public Transform m_tool;
    public Transform m_toolTargetPos;
    public bool m_disablePhysicOnRespawn = false;

    public float m_waitBeforeWatch = 0.5f;
    public float m_maxDistance = 2.5f;

    public AnimationCurve m_jumpPosYAnim;
    public AnimationCurve m_jumpPosZAnim;
    public float m_animDuration;
    /// <summary>
    /// Written when the jump starts and read by ResetPosition; both run only when m_animDuration is
    /// non-zero.
    /// </summary>
    private Vector3 m_rabbidInitPos;

    private Vector3 m_initPos;
    private float m_initScale;
    private Quaternion m_initRot;

    private static float s_watchAnimLength;
    private Coroutine m_demoCoroutine;

    [SerializeField, HideInInspector]
    private int m_MRK_GrabObjStop_Hash;
     /// <summary>
     /// Set true by the grab anim event and false by ReleaseTarget; DemoCoroutine polls it first to
     /// begin the pull and later to learn when the target has been dropped.
     /// </summary>
     bool m_grabbed = false;
    #endregion
    protected override void Start()
    {
        base.Start();
        // The pose is captured once, so every respawn restores this starting pose and scale.
        m_initPos = m_target.position;
        m_initRot = m_target.rotation;
        m_initScale = m_target.localScale.x;
        m_target.parent = null;

        // Height is flattened so the POI only turns around the vertical axis; target at (3,1,4)
        // from the origin gives forward (0.6,0,0.8).
        Vector3 forward = m_target.position - transform.position;
        forward.y = 0;
        forward.Normalize();
        transform.forward = forward;
        HandWaveRecognizer.Instance.OnCoucou += OnCoucou;
    }


    private void OnCoucou( NPC_Controller coucouTarget )
    {
        if ((m_npcController != null) && (coucouTarget == m_npcController) )
        {
            // Only a wave aimed at the NPC currently using this POI cancels the tutorial.
            Surgery.Instance.CancelTutoWaveAtCodeRabbid();
        }
    }

    private void OnDestroy()
    {
        HandWaveRecognizer.Instance.OnCoucou -= OnCoucou;
    }
    protected override bool IsAvailable()
    {
        // A target knocked farther than m_maxDistance (2.5 by default) from the POI makes it
        // unavailable until the object respawns nearby.
        return base.IsAvailable() && (m_target.position - transform.position).magnitude < m_maxDistance;
    }

    protected override bool MatchNPC(NPC_Controller _controller)
    {
        // The same Connected flag that blocks matching here ends an active run in UpdateActive.
        return base.MatchNPC(_controller) && !_controller.m_blackboard.GetValue<bool>("Connected");
    }

    protected override void OnActivate()
    {
        if (m_npcController.m_blackboard.GetValue<GameObject>("CarriedObject") == null)
        {
            m_npcController.GrabStart(m_tool.gameObject, AIUtils.FindPivotInChildren(m_tool));
        }
        // Puts the target back in its initial pose before the sequence, so the pull starts from a
        // known place.
        ResetTarget();
        m_demoCoroutine = StartCoroutine(DemoCoroutine());
        m_npcController.RegisterListener<AnimEvent>(OnAnimEvent);
        m_grabbed = false;

        if ( m_npcController.m_category == NPC_Category.RabbidCode )
        {
            Surgery.Instance.TutoWaveAtCodeRabbid();
        }

    }
    void ReleaseTarget( )
    {
        m_grabbed = false;
        m_target.parent = null;
        if (m_targetRigidbody)
        {
            m_targetRigidbody.isKinematic = false;
        }
    }

    void OnAnimEvent(GameplayEvent _event)
    {
        AnimEvent npcEvent = (AnimEvent)_event;
        // The grab event lets DemoCoroutine stop waiting and start pulling the target to the tool.
        if (npcEvent.m_eventHash == m_npcController.m_animConfig.MRK_Tool_GrabObj)
        {
            m_grabbed = true;
        }
        else if (npcEvent.m_eventHash == m_MRK_GrabObjStop_Hash )
        {
            ReleaseTarget();
            if (m_targetRigidbody)
            {
                // Pushes the freed target opposite the NPC's facing with an impulse of 1.5.
                m_targetRigidbody.AddForce(-m_npcController.m_transform.forward * 1.5f, ForceMode.Impulse);
            }
        }
    }

    protected override void UpdateActive()
    {
        base.UpdateActive();
        if (m_npcController != null && m_npcController.m_blackboard.GetValue<bool>("Connected"))
        {
            mb_complete = true;
        }
    }

     protected override void  OnDeactivate()
     {
         // Held in a local so ResetPosition moves the NPC that was active here even if
         // m_npcController changes afterwards.
         var controller = m_npcController;
         m_npcController.UnregisterListener<AnimEvent>(OnAnimEvent);
         base.OnDeactivate();
         // Stops the demo, jump and pull coroutines; the respawn and reset coroutines below start
         // after this call and so keep running.
         StopAllCoroutines();
         // An unfinished run may leave the target parented to the tool, so it is detached and
         // given back to physics.
         if (!mb_complete)
         {
             ReleaseTarget();
         }
         StartCoroutine(ItemRespawn());

         if (m_animDuration != 0)
         {
             StartCoroutine(ResetPosition(controller, 0.1f));
         }
     }
    
    void ResetTarget()
    {
        m_target.parent = null;
        if (m_targetRigidbody)
        {
            // The flag decides whether the respawned target sits still as kinematic or falls under
            // physics.
            if (m_disablePhysicOnRespawn)
            {
                m_targetRigidbody.isKinematic = true;
            }
            else
            {
                m_targetRigidbody.isKinematic = false;
            }
            // Cleared so the target keeps no motion from before the respawn.
            m_targetRigidbody.velocity = Constant.Vector3.zero;
            m_targetRigidbody.angularVelocity = Constant.Vector3.zero;
        }
        m_target.position = m_initPos;
        m_target.rotation = m_initRot;
        
    }

    IEnumerator GrabObject(float _duration)
    {
        if (m_targetRigidbody)
        {
                // Kinematic during the pull so physics does not fight the scripted movement.
                m_targetRigidbody.isKinematic = true;
        }
        float timer = 0;
        while (timer < _duration)
        {
            yield return null;
            timer += Time.deltaTime;
            Vector3 translation = m_toolTargetPos.position - m_target.position;
            // Each frame moves the fraction timer/duration of the remaining gap; Lerp clamps at 1,
            // so the final frame lands exactly on the pivot.
            m_target.position += Vector3.Lerp(Constant.Vector3.zero, translation, timer / _duration);
        }
        // Parenting makes the target follow the tool pivot until ReleaseTarget detaches it.
        m_target.parent = m_toolTargetPos;
    }

    IEnumerator DemoCoroutine()
    {
        PlayAnim(0, 0.1f);
        if (m_animDuration != 0)
        {
            StartCoroutine(JumpCoroutine(m_animDuration ));
        }
        float timeOut = 3f;
        m_grabbed = false;
        // Leaves the loop on the grab event or after 3 s, whichever comes first; the pull runs in
        // both cases.
        while (!m_grabbed && (timeOut > 0f) )
        {
            yield return null;
            timeOut -= Time.deltaTime;
        }
        
        yield return StartCoroutine(GrabObject(0.5f));
        yield return Yielders.Get(m_waitBeforeWatch);

        PlayAnim(1, 0f);

        // The NPC looks at the camera for the watch anim's length, then the look target is
        // cleared.
        m_npcController.m_blackboard.SetValue("LookAtTarget", Camera.main.transform);
       
        yield return Yielders.Get(m_npcController.m_animConfig.LENGTH_Tool_WatchTool);
        m_npcController.m_blackboard.SetValue("LookAtTarget", null);

        PlayAnim(2, 0f);
        yield return Yielders.GetFrame(4);
        // m_grabbed stays true until the GrabObjStop event calls ReleaseTarget, so completion
        // waits for the drop.
        while (m_grabbed)
        {
            yield return null;
        }
        mb_complete = true;
    }

    IEnumerator JumpCoroutine(float duration)
    {
        m_rabbidInitPos = m_npcController.m_transform.position;
        float timer = 0f;
        while (timer < duration)
        {
            yield return null;
            timer += Time.deltaTime;
            // Both curves are sampled in seconds and added to the start position, so their keys
            // should span 0 to m_animDuration.
            m_npcController.m_transform.position = m_rabbidInitPos + new Vector3(0f, m_jumpPosYAnim.Evaluate(timer), m_jumpPosZAnim.Evaluate(timer));
        }
    }

    IEnumerator ResetPosition( NPC_Controller controller, float duration )
    {
        Vector3 startPos = controller.m_transform.position;
        float timer = 0f;

        while (timer < duration)
        {
            yield return null;
            timer += Time.deltaTime;
            // Slides from where the NPC stands now back to the position recorded when the jump
            // began.
            controller.m_transform.position = Vector3.Lerp( startPos, m_rabbidInitPos, timer / duration);

        }
    }


    IEnumerator ItemRespawn()
    {
        // A target within about 0.45 units of its start (squared 0.2) needs no respawn.
        if ((m_target.position - m_initPos).sqrMagnitude < 0.2f)
        {
            yield break;
        }
        
        float scaleDuration = 0.1f;
        // After 1 s the disappear effect plays and the target shrinks to 0.1 of its initial scale;
        // 0.5 s later it is reset, the appear effect plays, and it grows back.
        yield return Yielders.Get(1f);

        Surgery.eFxPoufMode fxMode = Surgery.eFxPoufMode.FxPoufMode_Disappear;
        Surgery.Instance.playAppearFx(fxMode, 0, m_target.position, false);
        StartCoroutine(scaleItem(fxMode, 0.1f, scaleDuration));

        yield return Yielders.Get(0.5f);
        ResetTarget();
        fxMode = Surgery.eFxPoufMode.FxPoufMode_Appear;
        Surgery.Instance.playAppearFx(fxMode, 0, m_target.position, true);
        StartCoroutine(scaleItem(fxMode, 1, scaleDuration));

    }

    IEnumerator scaleItem( Surgery.eFxPoufMode _mode, float _targetScaleCoef, float _duration)
    {
        // Each scaling starts from the current scale, so the disappear step shrinks from wherever
        // the object is now.
        float scaleInitCoroutine = m_target.localScale.x;
        float timer = 0;
        if (_duration > 0.0f)
        {
            yield return Yielders.Get(0.1f);
            MeshRenderer mesh = m_target.gameObject.GetComponentInChildren<MeshRenderer>();
            if ((mesh != null) && (_mode == Surgery.eFxPoufMode.FxPoufMode_Appear))
            {
                // On appear the mesh is shown again before growing; on disappear it is hidden only
                // after shrinking.
                mesh.enabled = true;
            }

            while (timer <= _duration)
            {
                timer += Time.deltaTime;
                float coef = timer / _duration;
                float curScale = Mathf.Lerp(scaleInitCoroutine, m_initScale * _targetScaleCoef, coef);
                // Caps the scale at 1, so with m_initScale 2 the appear step ends at 1, not 2.
                curScale = Mathf.Min(1f, curScale);
                m_target.localScale = new Vector3(curScale, curScale, curScale);
                yield return null;
            }
            if ((mesh != null) && (_mode == Surgery.eFxPoufMode.FxPoufMode_Disappear))
            {
                mesh.enabled = false;
            }
        }

    }

    /// <summary>
    /// Ends the sequence from outside: cancels the demo, drops the target, respawns it and marks
    /// the POI complete.
    /// </summary>
    public void StopDemoCoroutine()
    {
        if (m_demoCoroutine != null)
        {
            StopCoroutine(m_demoCoroutine);
            m_demoCoroutine = null;
        }
        ReleaseTarget();
        StartCoroutine(ItemRespawn());
        mb_complete = true;
    }
}
