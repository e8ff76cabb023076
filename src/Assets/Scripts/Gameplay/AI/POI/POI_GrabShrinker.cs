/*
 * Points an NPC at the shrinker item once the player has teleported to the cave entrance.
 * OnTeleport sets mb_canGrab and unsubscribes itself. UpdateActive then writes the shrinker as
 * TargetObject and completes. Once anyone takes the shrinker, the POI is marked complete and not
 * repeatable, and the grab listener is removed.
 */
using UnityEngine;

public class POI_GrabShrinker : NPC_PointOfInterest 
{
	public Transform					m_shrinker;
    public NPC_PointOfInterest[]        m_shrinkPOI;
    public TeleportWaypoint				m_caveEntrance;

    private bool mb_canGrab;

    private void OnEnable()
    {
        itemTeleportGun.OnTeleportToWaypointEvent += OnTeleport;
        EventManager.Instance.RegisterListener<GrabEvent>(OnGrabBroadcast);
    }

    private void OnDestroy()
    {
        itemTeleportGun.OnTeleportToWaypointEvent -= OnTeleport;
    }

    private void OnTeleport(GameObject _teleportObj)
    {
        if (_teleportObj == m_caveEntrance.gameObject)
        {
            mb_canGrab = true;
            itemTeleportGun.OnTeleportToWaypointEvent -= OnTeleport;
        }
    }

    protected override void OnDeactivate()
    {
        // Only a deactivation that comes before completion sets ShortConnection on the NPC's
        // blackboard.
        if (!mb_complete)
        {
            m_npcController.m_blackboard.SetValue("ShortConnection", true);
        }
        base.OnDeactivate();
    }

    protected override void UpdateActive()
    {
        // Until the teleport has happened, the POI stays active without completing.
        if (mb_canGrab)
        {
            m_npcController.m_blackboard.SetValue("TargetObject", m_shrinker);
            mb_complete = true;
        }
        base.UpdateActive();
    }

    private void OnGrabBroadcast(GameplayEvent _event)
    {
        GrabEvent grab = (GrabEvent)_event;
        if (grab.m_take && grab.m_grabbedObj == m_shrinker.gameObject)
        {
            mb_repeatable = false;
            mb_complete = true;
            EventManager.Instance.UnregisterListener<GrabEvent>(OnGrabBroadcast);
        }
    }
}
