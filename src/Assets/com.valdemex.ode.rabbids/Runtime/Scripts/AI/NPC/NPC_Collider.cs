using UnityEngine;

/// <summary>
/// Collider attached to the NPC that keeps itself pointed towards the head bone
/// and forwards hit events and collisions to the NPC controller.
/// </summary>
public class NPC_Collider : GameplayEventSystem
{
    /// <summary>
    /// Only the controller is assigned here; Start reads its GameplayEventSystem, so it must be set
    /// before Start runs.
    /// </summary>
    public NPC_Controller m_NPCController;

    private GameplayEventSystem m_NPCGPlayEventSystem;
    private Transform m_transform;

    private void Start()
    {
        m_NPCGPlayEventSystem = m_NPCController.GetComponent<GameplayEventSystem>();
        // The forwarding target is cached before the listener is registered, so OnEvent never sees
        // it unset.
        RegisterListener(typeof(HitEvent), OnEvent);

        m_transform = transform;
    }

    private void Update()
    {
        // Runs every frame so the local up axis keeps following the head bone as it animates.
        m_transform.up = m_NPCController.m_animRefs.m_headBone.position - m_transform.position;
    }

    private void OnEvent(GameplayEvent _event)
    {
        m_NPCGPlayEventSystem.SendEvent(_event);
    }

    private void OnCollisionEnter(Collision col)
    {
        m_NPCController.OnCollisionEnter(col);
    }

}
