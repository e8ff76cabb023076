/*
 * Point of interest where an NPC demonstrates the teleporter gun. An NPC carrying nothing is
 * instead given the gun as its target, and the gun vanishes with an FX and snaps back to its start
 * position. An NPC already carrying something runs DemoCoroutine, which waits on the aim trigger
 * and on shoot animation markers while UpdateActive draws the aim line. The NPC is then warped
 * onto the target waypoint, plays two more animation steps and completes. Deactivation stops FX,
 * the line and coroutines, and disables a point that is not repeatable.
 */
using System.Collections;
using UnityEngine;

public class POI_Demo_Teleporter : POI_AnimSequence
{
    #region INSPECTOR
    public TeleportWaypoint m_target;
    public itemTeleportGun m_teleporterGun;

    /*
     * The offset of the end of the line compare to target location
     */
    public Vector3 m_offset;
    #endregion

    #region PRIVATE_VARIABLES
    private bool mb_aiming;
    private bool mb_shooting;
    private bool mb_shootEnd;

    private Vector3 m_teleportInitPos;
    #endregion


    #region START_UPDATE_DESTROY
    protected override void Start()
    {
        base.Start();      

        // The gun's scene position is captured once so each fetch returns it there.
        m_teleportInitPos = m_teleporterGun.transform.position;
    }
    #endregion

    #region OPERATIONS
    #region ACTION_IMPLEMENTATION
    protected override void OnActivate()
    {
        base.OnActivate();

        if (m_npcController.m_blackboard.GetValue<GameObject>("CarriedObject") == null)
        {
            Transform itemTransform = m_teleporterGun.transform;

            // The FX is offset toward the camera: the direction is scaled to 0.2 and then its
            // height is zeroed, so a steep camera angle gives less than 0.2 horizontally.
            Vector3 offset = (Camera.main.transform.position - itemTransform.position).normalized * 0.2f;
            offset.y = 0f;
            FXPoolManager.Instance.PlayFX(FXPoolManager.Instance.m_technoDisappearFX, itemTransform.position + offset);


            itemTransform.position = m_teleportInitPos;

            // The point completes at once, without running the demo.
            m_npcController.m_blackboard.SetValue("TargetObject", itemTransform);
            mb_complete = true;
        }
        else
        {
            m_npcController.m_blackboard.SetValue("LookAtTarget", null);
            StartCoroutine(DemoCoroutine());
            m_npcController.RegisterListener<AnimEvent>(OnAnimEvent);
        }
    }

    protected override void OnDeactivate()
    {
        m_npcController.UnregisterListener<AnimEvent>(OnAnimEvent);

        m_target.StopInactiveFX();
        m_target.StopActiveFX();
        m_teleporterGun.m_lineRenderer.enabled = false;

        base.OnDeactivate();

        StopAllCoroutines();

        mb_complete = true;

        if (!mb_repeatable)
            mb_enabled = false;
    }
    #endregion 


    protected override void UpdateActive()
    {
        base.UpdateActive();

        // A true Connected value on the NPC's blackboard completes the point early.
        if (m_npcController != null && m_npcController.m_blackboard.GetValue<bool>("Connected"))
            mb_complete = true;

        if (mb_aiming)
            Aim();
    }
    #endregion

    #region AIM
    private void Aim()
    {
        Vector3 aPos = m_teleporterGun.m_canonTransform.position;

        // Only the horizontal XZ distance to the target sets the line length, and the line runs
        // along the cannon's forward direction plus m_offset. A target 3 units east and 4 north
        // gives length 5.
        Vector2 l_dir = new Vector2(m_target.transform.position.x - aPos.x, m_target.transform.position.z - aPos.z);

        var l_magnitude = l_dir.magnitude;


        m_teleporterGun.m_lineRenderer.SetPosition(0, aPos);
        m_teleporterGun.m_lineRenderer.SetPosition(1, aPos + m_teleporterGun.m_canonTransform.forward * l_magnitude + m_offset);
    }
    #endregion

    #region EVENT_HANDLERS
    private void OnAnimEvent(GameplayEvent _event)
    {
        AnimEvent l_event = (AnimEvent)_event;
        if (l_event.m_eventHash == m_npcController.m_animConfig.MRK_Tool_Shoot)
        {
            mb_shooting = true;
        }
        else if (l_event.m_eventHash == m_npcController.m_animConfig.MRK_Tool_ShootEnd)
        {
            mb_shootEnd = true;
        }
    }
    #endregion

    #region COROUTINES
    private IEnumerator DemoCoroutine()
    {
        mb_shooting = mb_shootEnd = false;

        m_npcController.m_animator.SetTrigger(m_npcController.m_animConfig.PARAM_ToolAim);
        AkSoundEngine.PostEvent(m_teleporterGun.m_eventTeleportVortex, gameObject);

        // The aim trigger stays set until the animator consumes it, so this waits for the aim
        // transition to begin.
        while (m_npcController.m_animator.GetBool(m_npcController.m_animConfig.PARAM_ToolAim))
            yield return null;

        m_target.PlayInactiveFX();

        // The obstacle stays off from here until two seconds after the warp.
        m_npcController.m_navMeshAgent.enabled = true;
        m_npcController.m_navMeshObstacle.enabled = false;

        m_teleporterGun.m_lineRenderer.enabled = true;
        mb_aiming = true;

        // OnAnimEvent sets mb_shooting and mb_shootEnd from the shoot markers; both were cleared
        // when the coroutine started.
        while (!mb_shooting)
            yield return null;

        AkSoundEngine.PostEvent(m_teleporterGun.m_eventTeleportStopVortex, gameObject);
        AkSoundEngine.PostEvent(m_target.m_eventTeleportPoint, gameObject);

        m_target.StopInactiveFX();
        m_target.PlayActiveFX();


        while (!mb_shootEnd)
            yield return null;

        AkSoundEngine.PostEvent(m_teleporterGun.m_eventTeleportValidate, gameObject);

        m_teleporterGun.m_lineRenderer.enabled = false;
        m_target.StopActiveFX();

        PlayAnim(1);
        m_npcController.m_navMeshAgent.Warp(m_target.transform.position);
        m_npcController.m_transform.rotation = m_target.transform.rotation;
        mb_aiming = false;

        yield return Yielders.Get(2f);

        m_npcController.m_navMeshObstacle.enabled = true;

        PlayAnim(2);

        // Completion waits for the configured watch-tool animation length.
        yield return Yielders.Get(m_npcController.m_animConfig.LENGTH_Tool_WatchTool);

        mb_complete = true;
    }
    #endregion
}
