/*
 * Sends an NPC to fetch an object the player has just released. OnGrabEvent enables the POI when
 * the local player's hand drops something that is neither a tool nor a Rabbid. It disables the POI
 * when that same object is grabbed again. Activation completes at once but starts ResetTarget,
 * which keeps writing the target to m_npc's blackboard until a time limit passes or the NPC
 * carries something.
 */
using UnityEngine;
using System.Collections;

public class POI_GrabDroppedObject : NPC_PointOfInterest 
{
    public NPC_Controller m_npc;
    public Transform m_target;

    private Coroutine m_coroutine;

    public float m_resetTargetDuration = 16f;

    protected override void Start()
    {
        base.Start();
        EventManager.Instance.RegisterListener<GrabEvent>(OnGrabEvent);
    }

    protected override bool MatchNPC(NPC_Controller _controller)
    {
        // Only an NPC with empty hands can take this POI.
        return base.MatchNPC(_controller) && _controller.m_blackboard.GetValue<GameObject>("CarriedObject") == null;
    }

    private void OnGrabEvent(GameplayEvent _event)
    {
        GrabEvent grab = (GrabEvent)_event;
        bool ownPlayerGrab = grab.m_sender == GVRHalfHand.Instance.gameObject;

        if (!AIUtils.IsTool(grab.m_grabbedObj) && !AIUtils.IsRabbid(grab.m_grabbedObj))
        {
            // A release (m_take false) from the local player's hand makes the released object the
            // new target.
            if (ownPlayerGrab && !grab.m_take)
            {
                m_target = grab.m_grabbedObj.transform;
                mb_enabled = true;
            }
            else if (m_target != null && grab.m_grabbedObj == m_target.gameObject)
            {
                mb_enabled = false;
                if (m_coroutine != null)
                {
                    StopCoroutine(m_coroutine);
                }
            }
        }
    }

    protected override void OnActivate()
    {
        base.OnActivate();

        if (m_coroutine != null)
        {
            StopCoroutine(m_coroutine);
        }
        m_coroutine = StartCoroutine(ResetTarget());

        mb_complete = true;
    }

    private IEnumerator ResetTarget()
    {
        float startTime = Time.time;
        // With the default 16 s and a 2 s wait per pass, the target is written about 8 times
        // before the loop gives up.
        while (Time.time - startTime < m_resetTargetDuration)
        {
            m_npc.m_blackboard.SetValue("TargetObject", m_target);
            yield return Yielders.Get(2f);

            // Return if rabbid grabbed target
            if (m_npc.m_blackboard.GetValue<GameObject>("CarriedObject"))
                break;
        }

        // Prevent from being re-assigned
        mb_enabled = false;
        m_coroutine = null;
    }
}
