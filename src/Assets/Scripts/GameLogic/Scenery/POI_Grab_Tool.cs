using UnityEngine;

//
// Point of interest on a tool lying in the level (the Lab's sucker gun, enabled by LaboSequencer):
// the rabbid that activates it, empty-handed, gets the tool as its "TargetObject" and goes to grab it.
// Once anyone has taken the tool, no rabbid is sent for it again.
//
public class POI_Grab_Tool : NPC_PointOfInterest
{
	public Transform m_tool;

	protected override void Start()
	{
		base.Start();
		EventManager.Instance.RegisterListener<GrabEvent>(OnGrabBroadcast);
	}

	/// <summary>
	/// Unregister so the event manager stops calling back into a destroyed point.
	/// </summary>
	private void OnDestroy()
	{
		EventManager.Instance.UnregisterListener<GrabEvent>(OnGrabBroadcast);
	}

	protected override bool MatchNPC(NPC_Controller _controller)
	{
		// A rabbid that is already carrying something is never chosen, so it is never sent for a
		// second object.
		return base.MatchNPC(_controller) && _controller.m_blackboard.GetValue<GameObject>("CarriedObject") == null;
	}

	protected override void OnActivate()
	{
		base.OnActivate();
		m_npcController.m_blackboard.SetValue("TargetObject", m_tool);
		mb_complete = true;
	}

	private void OnGrabBroadcast(GameplayEvent _event)
	{
		GrabEvent grab = (GrabEvent)_event;
		// Only a take of this very tool shuts the point down. Drops and other objects leave it
		// active.
		if (grab.m_take && grab.m_grabbedObj == m_tool.gameObject)
		{
			mb_repeatable = false;
			mb_enabled = false;
		}
	}
}
