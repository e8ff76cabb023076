/*
 * Manages the lab. On Start it reveals toys whose gifts are picked and unpacked, reports a newly
 * acquired toy, and places the player at the elevator waypoint when returning from the cave. After
 * that, grab events hand the sucker gun to the local player and record the lab gift as picked.
 * Every toy grab or release is forwarded to its toy, and a release also reports how long the toy
 * was held.
 */
using UnityEngine;

public class LaboManager : MonoBehaviour
{
    public itemSuckerGun m_suckerGun;
    public POI_Demo_SuckerGun[] m_demoPOIs;
    public NPC_Controller m_codeRabbid;
    public NPC_Config m_normalConfig;
    public Toy[] m_toys;
    public TeleportWaypoint m_elevatorTeleportWaypoint;

    private float m_lastToyTime;

    void Start()
    {
        EventManager.Instance.RegisterListener<GrabEvent>(OnGrabEvent);

        for (int i = 0; i < m_toys.Length; i++)
        {
            if (SaveData.IsGiftPicked(m_toys[i].m_unlockingLevel))
            {
                if (SaveData.IsGiftUnpacked(m_toys[i].m_unlockingLevel))
                    m_toys[i].m_toyPOI.gameObject.SetActive(true);

                // GPE_Gift.s_levelGiftPicked names the level of a freshly picked gift; resetting
                // it to Levels.Count keeps the acquisition report from being sent again.
                if (GPE_Gift.s_levelGiftPicked == m_toys[i].m_unlockingLevel)
                {
                    TrackingManager.Instance.SendEventToyAcquisition(m_toys[i].m_toyPOI.name, SaveData.GetObtainedGiftsCount());
                    GPE_Gift.s_levelGiftPicked = Levels.Count;
                }
            }
        }

        if (CaveManager.m_backFromCave)
        {
            CaveManager.m_backFromCave = false;

            if (m_elevatorTeleportWaypoint)
            {
                // The main camera's parent is moved as the player root, copying the waypoint's
                // position, rotation and scale.
                Transform player_transform = Camera.main.transform.parent;
                player_transform.position = m_elevatorTeleportWaypoint.transform.position;
                player_transform.rotation = m_elevatorTeleportWaypoint.transform.rotation;
                player_transform.localScale = m_elevatorTeleportWaypoint.transform.localScale;
            }
        }
    }

    private void OnGrabEvent(GameplayEvent _event)
    {
        GrabEvent grabEvent = (GrabEvent)_event;

        bool isLocalPlayerEvt = grabEvent.m_sender == GVRHalfHand.Instance.gameObject;

        // grab suckerGun
        if (grabEvent.m_take && grabEvent.m_grabbedObj == m_suckerGun.gameObject && isLocalPlayerEvt)
        {
            m_suckerGun.gameObject.layer = (int)Constant.Layer.IgnoreRaycast;
            m_suckerGun.m_userIsPlayer = true; // set to player mode (remove ai)

            // disable grap poi
            for (int i = 0; i != m_demoPOIs.Length; ++i)
            {
                m_demoPOIs[i].mb_enabled = false;
            }

            // set rabbid as normal
            m_codeRabbid.m_category = NPC_Category.Category1;
            m_codeRabbid.m_config = m_normalConfig;
        }
        // grab gift
        else if (grabEvent.m_grabbedObj.CompareTag("Gift") && isLocalPlayerEvt)
        {
            SaveData.SetGiftPicked(Levels.Lab);
        }

        // Runs after either branch above; grabs by other senders still update the toy, with the
        // local flag passed along.
        for (int i = 0; i < m_toys.Length; i++)
        {
            if (grabEvent.m_grabbedObj == m_toys[i].m_toyPOI.gameObject)
            {
                if (!grabEvent.m_take)
                {
                    // Held time uses the single m_lastToyTime shared by all toys, truncated to
                    // whole seconds: taken at 10.2 and released at 13.9 gives 3.
                    TrackingManager.Instance.SendEventToyUse(m_toys[i].m_toyPOI.name, (int)(Time.time - m_lastToyTime), SaveData.GetObtainedGiftsCount());
                }
                else
                {
                    m_lastToyTime = Time.time;
                }

                m_toys[i].m_toyPOI.UpdateToy(grabEvent.m_take, isLocalPlayerEvt);
            }
        }
    }
}
