/*
 * Tracks whether the configured collider is inside this trigger. When the NPC fires the matching
 * animation event while that collider is inside, it activates the bomb point of interest, clears
 * the blackboard's GiantPlayer flag and starts a coroutine that waits until the player is giant
 * before disabling input.
 */
using System.Collections;
using UnityEngine;

public class CavePlatformCheck : MonoBehaviour
{
    public NPC_Controller m_npc;
    public GameObject m_collider;
    public POI_Labo_EatBomb m_bombPOI;

    bool m_rabbidOnPlatform;

    [HideInInspector, SerializeField] int m_MRK_Recept_Stop_Hash;

    void Start()
    {
        m_npc.RegisterListener<AnimEvent>(OnAnimEvent);
    }

    private void OnAnimEvent(GameplayEvent _evt)
    {
        var receptEvent = (AnimEvent)_evt;
        if (receptEvent.m_eventHash == m_MRK_Recept_Stop_Hash)
        {
            if (m_rabbidOnPlatform)
            {
                m_bombPOI.gameObject.SetActive(true);

                m_npc.m_blackboard.SetValue("GiantPlayer", false);
                StartCoroutine(DisableInputwhenGiant());
            }
        }
    }

    void OnTriggerEnter(Collider collision)
    {
        if (collision.gameObject == m_collider)
        {
            m_rabbidOnPlatform = true;
        }
    }

    void OnTriggerExit(Collider collision)
    {
        if (collision.gameObject == m_collider)
        {
            m_rabbidOnPlatform = false;
        }
    }

    private IEnumerator DisableInputwhenGiant()
    {
        // Polls once per frame; input is disabled only when the player's size becomes giant, and
        // the wait does not end otherwise.
        while (GVRHalfHand.Instance.m_playerShrinkSize != GiantEvent.shrinkSize.giant)
        {
            yield return null;
        }

        GVRHalfHand.Instance.m_disableInput = true;
    }
}
