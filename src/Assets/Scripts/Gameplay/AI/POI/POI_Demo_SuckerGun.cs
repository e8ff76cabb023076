/*
 * Runs a sucker-gun demo. On activation the target is detached from its parent and set as the
 * NPC's look-at target. DemoCoroutine triggers the aim animation, waits for the shoot marker
 * reported by OnAnimEvent, then fires once plus m_shootCount more times, with a random aim offset
 * on each shot. It finishes with clip 1 while the NPC looks at the main camera, clears the look-at
 * and completes. UpdateActive also completes early once the blackboard's Connected value is true.
 */
using UnityEngine;
using System.Collections;

public class POI_Demo_SuckerGun : POI_AnimSequence 
{
    public itemSuckerGun m_suckerGun;
    public Transform m_target;

    private Vector3 m_initPos;
    private Quaternion m_initRot;
    private float m_shootAnimLength;

    private Coroutine m_coroutine;

    [SerializeField] private int m_shootCount = 0;

    [SerializeField] private float m_shootDelay = .5f;
    [SerializeField] private float m_randomRange = 1f;
    [SerializeField] private float m_stepsDelay = .5f;

    private bool mb_shooting;

    protected override void OnActivate()
    {
        base.OnActivate();

        // With no parent, the target no longer moves when its former parent moves.
        m_target.parent = null;
        m_npcController.m_blackboard.SetValue("LookAtTarget", m_target);
        m_coroutine = StartCoroutine(DemoCoroutine());
        m_npcController.RegisterListener<AnimEvent>(OnAnimEvent);
    }

    protected override void OnDeactivate()
    {
        m_npcController.UnregisterListener<AnimEvent>(OnAnimEvent);

        base.OnDeactivate();

        if (m_coroutine != null)
        {
            StopCoroutine(m_coroutine);
        }
    }

    protected override void UpdateActive()
    {
        base.UpdateActive();

        if(m_npcController != null && m_npcController.m_blackboard.GetValue<bool>("Connected"))
            mb_complete = true;
    }

    private void Aim()
    {
        // Offsets the aim point by up to ±m_randomRange along the up and right axes. With range 1,
        // each shot goes somewhere in a 2×2 square around the target.
        Vector3 target = m_target.position  + Constant.Vector3.up * Random.Range(-m_randomRange, m_randomRange) + Constant.Vector3.right * Random.Range(-m_randomRange, m_randomRange);
        m_suckerGun.transform.LookAt(target);
    }

    private void OnAnimEvent(GameplayEvent _event)
    {
        AnimEvent animEvent = (_event as AnimEvent); 
        if (animEvent.m_eventHash == m_npcController.m_animConfig.MRK_Tool_Shoot)
        {
            mb_shooting = true;
        }
    }

    private IEnumerator DemoCoroutine()
    {
        mb_shooting = false;

        m_npcController.m_animator.SetTrigger(m_npcController.m_animConfig.PARAM_ToolAim);
        // Unity keeps reading a trigger as true until a transition consumes it, so this loop waits
        // for the aim transition to start.
        while (m_npcController.m_animator.GetBool(m_npcController.m_animConfig.PARAM_ToolAim))
        {
            yield return null;
        }

        while (!mb_shooting)
        {
            yield return null;
        }

        Aim();
        m_suckerGun.use();
        yield return Yielders.Get(m_shootDelay);

        // With m_shootCount 0, the gun fires only the single shot above.
        for (int i = 0; i < m_shootCount; ++i)
        {
            // Each extra shot cross-fades back to clip 0, then waits 2 frames before aiming and
            // firing.
            m_npcController.m_animator.CrossFade(m_animsHash[0], .02f);
            yield return Yielders.GetFrame(2);
            Aim();
            m_suckerGun.use();
            yield return Yielders.Get(m_shootDelay);
        }

        yield return Yielders.Get(m_stepsDelay);

        // Play end anim
        PlayAnim(1);
        // The NPC looks at the main camera for the watch-tool animation length, and the look-at is
        // then cleared.
        m_npcController.m_blackboard.SetValue("LookAtTarget", Camera.main.transform);

        yield return Yielders.Get(m_npcController.m_animConfig.LENGTH_Tool_WatchTool);
        m_npcController.m_blackboard.SetValue("LookAtTarget", null);

        mb_complete = true;
    }
}
