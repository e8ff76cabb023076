/*
 * Plays a shrink-or-grow demo on an NPC whose carried object has an itemWorldShrinker component.
 * Activation picks shrink or grow at random and starts ShrinkDemo. ShrinkDemo waits for an
 * animation marker, scales the NPC along a curve, holds the new size for a while and then sets
 * mb_ritualEnded. UpdateActive then starts a second run that brings the scale back to 1. It
 * completes once a run ends in the normal state, or once the carried object is gone mid-run.
 * OnActivate registers the marker listener, forces LOD 0 and sets the immunities, and OnDeactivate
 * undoes all of these.
 */
using UnityEngine;
using System.Collections;

public class POI_Demo_Shrinker : POI_AnimSequence 
{
    [HideInInspector, SerializeField]
    private int m_mrkStartShrinkHash;
    [HideInInspector, SerializeField]
    private int m_stopShrinkHash;

    public float m_stepTime = .5f;

    public AnimationCurve m_growthCurve;
    public AnimationCurve m_shrinkCurve;

    public float m_growthTime = 1f;
    public float m_growthScale = 6f;
    public float m_transformedDuration = 5f;

    private Coroutine m_coroutine;
    private bool mb_waitAnim;
    private float m_growthTimer;
    private bool mb_transformed;
    private bool mb_shrinked;

    private GameObject m_carriedObject;

    /// <summary>
    /// This is the chance, between 0 and 1, that the first run shrinks. With .1, Random.Range(0,1)
    /// &lt;= .1 picks shrink about one time in ten, and grow otherwise.
    /// </summary>
    private float m_shrinkChance = .1f;
    private bool mb_ritualEnded = true;

    /// <summary>
    /// This field is static, so all instances share it. The tutorial therefore plays after the
    /// first run that reaches its end, and after no other.
    /// </summary>
    private static bool m_firstDemoDone = false;

    protected override void OnActivate()
    {
        base.OnActivate();

        m_npcController.RegisterListener<AnimEvent>(OnAnimEvent);
        m_npcController.m_LODGroup.ForceLOD(0);
        m_npcController.mb_immuneHit = true;
        m_npcController.mb_immuneCoucou = true;

        m_carriedObject = m_npcController.m_blackboard.GetValue<GameObject>("CarriedObject");

        bool shrink = Random.Range(0f, 1f) <= m_shrinkChance;
        mb_transformed = false;
        m_coroutine = StartCoroutine(ShrinkDemo(shrink));
    }

    protected override void OnDeactivate()
    {
        if (m_coroutine != null)
        {
            StopCoroutine(m_coroutine);
        }
        m_npcController.UnregisterListener<AnimEvent>(OnAnimEvent);
        m_npcController.m_LODGroup.ForceLOD(-1);
        m_npcController.mb_immuneHit = false;
        m_npcController.mb_immuneCoucou = false;

        base.OnDeactivate();
    }

    protected override bool MatchNPC(NPC_Controller _controller)
    {
        GameObject CarriedObject = _controller.m_blackboard.GetValue<GameObject>("CarriedObject");
        // The carried object must exist and have an itemWorldShrinker; the Unity bool conversion
        // also rejects destroyed objects.
        return base.MatchNPC(_controller) && (CarriedObject && CarriedObject.GetComponent<itemWorldShrinker>());
    }

    protected override void UpdateActive()
    {
        base.UpdateActive();
        if (!mb_active)
        {
            return;
        }

        // A finished forward run leaves mb_transformed true, so the reverse run starts with the
        // opposite of the last shrink choice. A finished reverse run leaves it false and completes
        // the POI.
        if (mb_transformed && mb_ritualEnded)
        {
            m_coroutine = StartCoroutine(ShrinkDemo(!mb_shrinked));
        }
        else if (mb_ritualEnded)
        {
            mb_complete = true;
        }
        else if (m_npcController.m_blackboard.GetValue<GameObject>("CarriedObject") == null)
        {
            mb_complete = true;
        }
    }

    private IEnumerator ShrinkDemo(bool _bShrink)
    {
        mb_ritualEnded = false;

        // This is the starting scale. It is 1 when untransformed, otherwise the size the previous
        // run reached: with m_growthScale 6, that is 1/6 ≈ 0.167 after a shrink or 6 after a grow.
        float previousScale = mb_transformed ? (mb_shrinked ? 1f / m_growthScale : m_growthScale) : 1f;
        // A reverse run always targets 1. A forward run targets 1/6 to shrink or 6 to grow.
        float targetScale = mb_transformed ? 1f : _bShrink ? 1f/m_growthScale : m_growthScale;
        mb_shrinked = _bShrink;

        // Wait before playing anim
        yield return Yielders.Get(m_stepTime);

        mb_waitAnim = true;
        // Plays clip 1 when shrinking and clip 0 when growing. The wait below lasts until
        // OnAnimEvent sees the start-shrink marker.
        PlayAnim(_bShrink ? 1 : 0);

        // Wait MRK
        while (mb_waitAnim)
        {
            yield return null;
        }

        // Shrink / Grow
        string soundToPlay = "Play_Sfx_Rabbid_Mutator_Normal";
        if (!mb_transformed)
        {
            soundToPlay = _bShrink ? "Play_Sfx_Rabbid_Mutator_Tiny" : "Play_Sfx_Rabbid_Mutator_Giant";
            // Only the forward run moves the carried item to the Default layer. The reverse run
            // puts it back on Interactive further down.
            m_carriedObject.layer = (int)Constant.Layer.Default;
        }
        AkSoundEngine.PostEvent(soundToPlay, m_npcController.gameObject);
            

        m_growthTimer = m_growthTime;
        AnimationCurve curCurve = _bShrink ? m_shrinkCurve : m_growthCurve;
        while (m_growthTimer > 0f)
        {
            // The timer counts down, so this gives progress from 0 to 1. For example, with
            // m_growthTime 1 and 0.25 s left, the curve is evaluated at 0.75.
            float scaleT = curCurve.Evaluate(1f - m_growthTimer / m_growthTime);
            float newScale = Mathf.Lerp(previousScale, targetScale, scaleT);
            m_npcController.transform.localScale = new Vector3(newScale, newScale, newScale);
            
            m_growthTimer -= Time.deltaTime;

            yield return null;
        }
        m_npcController.m_animator.SetTrigger(m_stopShrinkHash);

        // Wait anim end
        mb_transformed = !mb_transformed;
        if (mb_transformed)
        {
            yield return Yielders.Get(m_stepTime);

            // Plays clip 2, then keeps the NPC transformed for m_transformedDuration seconds
            // before the run ends.
            PlayAnim(2, .3f);
            yield return Yielders.Get(m_transformedDuration);
        }
        else
        {
            m_carriedObject.layer = (int)Constant.Layer.Interactive;
            yield return Yielders.Get(m_stepTime);
        }

        if (!m_firstDemoDone)
        {
            TutorialManager.Instance.PlayTutorial(tutorialID.Tuto_Cave_GEN_113);
            m_firstDemoDone = true;
        }

        // Ending the run lets UpdateActive start the reverse run or complete the POI. While this
        // is false, UpdateActive only checks whether the carried object has gone.
        mb_ritualEnded = true;
    }

    private void OnAnimEvent(GameplayEvent _event)
    {
        AnimEvent animEvent = (AnimEvent)_event;
        // Only the start-shrink marker releases ShrinkDemo's wait; every other animation event is
        // ignored.
        if (animEvent.m_eventHash == m_mrkStartShrinkHash)
        {
            mb_waitAnim = false;
        }
    }
}
