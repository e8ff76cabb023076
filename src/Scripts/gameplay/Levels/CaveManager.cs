/*
 * Drives the cave level's tutorial flow from saved progress and gameplay events. Start reads
 * SaveData to choose between the gift phase, which listens for teleports and the gift grab, and
 * the shrinker demo. It also hides objects already collected and locks the lab while the world is
 * not saved. Grabbing the gift calls InitShrinkDemo, which registers the grab and giant-size
 * listeners. The shrinker must then be grabbed first by the rabbid, which switches it to its code
 * config, and afterwards by the player, which hands the shrinker to the player and restores the
 * rabbid. Update counts the bomb timer down and shows it on every timer text.
 */
using UnityEngine;
using UnityEngine.Events;

public class CaveManager : MonoBehaviour
{
    /// <summary>
    /// Set true every time the cave starts; LaboManager reads it in its Start to place the player
    /// at its elevator waypoint, then resets it to false.
    /// </summary>
    public static bool m_backFromCave = false;

    [Header("rabbid")]
    public NPC_Controller m_rabbid;
    public NPC_Config m_defaultConfig;
    public NPC_Config m_codeConfig;

    [Header("Tuto gift")]
    public GameObject m_shrinkerObject;
    public TextMesh[] m_timerTextMeshes;
    public float m_defuseTime = 180f;
    public NPC_PointOfInterest m_waitPOI;
    public GameObject m_giftWaypoint;
    public GameObject m_giftObject;
    public GameObject m_lockedWaypoint;

    [Header("Tuto Giant")]
    public GameObject m_finalWaypoint;

    //shrinker
    public itemWorldShrinker m_itemShrinker;
    public NPC_Controller m_codeRabbid;
    public POI_GrabShrinker m_grabShrinkerPOI;
    public GameObject m_bomb;
    public GameObject m_bombTrigger;
    public GPE_Switch m_labSwitch;
    public POI_MoveToPos m_moveNearBomb;

    private float m_curDefuseTimer;
    private bool m_tutoGiantPlayed;
    private bool m_giftTutoPlayed;
    private bool m_shrinkDemoInitDone;

    private void Start()
    {
        m_backFromCave = true;
        // A gift picked in an earlier session skips the gift phase; the demo starts only if the
        // shrinker is not yet unlocked.
        if (SaveData.IsGiftPicked(Levels.BatCave))
        {
            m_giftObject.SetActive(false);
            if (!SaveData.IsToolUnlocked(InventoryTools.ToolShrinker))//apparition de l'objet
            {
                InitShrinkDemo();
            }
        }
        else
        {
            // Until the gift is grabbed, the rabbid's wait point is active and the locked waypoint
            // is hidden; OnGiftGrab reverses both.
            m_waitPOI.mb_enabled = true;
            itemTeleportGun.OnTeleportToWaypointEvent += OnTeleport;
            EventManager.Instance.RegisterListener<GiftEvent>(OnGiftGrab);
            m_lockedWaypoint.SetActive(false);
        }

        //set level as unlocked
        SaveData.SetLevelUnlocked(Levels.BatCave);
        SaveData.SetNewMapUnlocked(false);

        m_curDefuseTimer = m_defuseTime;
        // bloquer si le joeur a deja eu l objet
        if (SaveData.IsToolUnlocked(InventoryTools.ToolShrinker))
        {
            m_shrinkerObject.SetActive(false);
        }

        if (SaveData.IsWorldSaved())
        {
            m_bomb.SetActive(false);
            m_bombTrigger.SetActive(false);

        }
        else
        {
            AkSoundEngine.PostEvent("Play_Bomb_Beep", m_bomb);

            TutorialManager.Instance.PlayTutorial(tutorialID.Tuto_Cave_GEN_223, 0.1f);
            // vérouil le laboratoire
            SaveData.SetLevelLocked(Levels.Lab);
            m_labSwitch.mb_locked = true;
        }

        // The move-near-bomb point appears only when the shrinker is owned and the bomb is still
        // armed.
        if (SaveData.IsToolUnlocked(InventoryTools.ToolShrinker) && !SaveData.IsWorldSaved())           
        {
            m_moveNearBomb.gameObject.SetActive(true);
        }
    }

    private void Update()
    {
        // timer bomb
        if (m_curDefuseTimer > 0f)
            m_curDefuseTimer -= Time.deltaTime;

        for (int i = 0; i < m_timerTextMeshes.Length; i++)
        {
            m_timerTextMeshes[i].text = AIUtils.GetTimeAsString(m_curDefuseTimer);
        }
    }

    private void OnGrab(GameplayEvent _event)
    {
        GrabEvent _grabEvent = (GrabEvent)_event;

        if (_grabEvent.m_take && _grabEvent.m_grabbedObj == m_shrinkerObject)
        {
            // Order matters: the rabbid's grab switches it to the code category, and only after
            // that does the player's grab count, because the second branch requires RabbidCode.
            if (_grabEvent.m_sender == m_rabbid.gameObject)//le lapin rabbit à sa version "code"
            {
                m_rabbid.m_category = NPC_Category.RabbidCode;
                m_rabbid.m_config = m_codeConfig;
                //autorise le coucou pour le mode "player"
                m_rabbid.mb_immuneCoucou = false;
            }
            else if (_grabEvent.m_sender == GVRHalfHand.Instance.gameObject && _grabEvent.m_grabbedObj == m_shrinkerObject && m_rabbid.m_category == NPC_Category.RabbidCode)
            {
                //desactiver le poi et le rendre non repetable
                m_grabShrinkerPOI.mb_enabled = false;
                m_grabShrinkerPOI.mb_repeatable = false;
                m_rabbid.m_category = NPC_Category.Category1;
                m_rabbid.m_config = m_defaultConfig;
                TutorialManager.Instance.PlayTutorial(tutorialID.Tuto_Cave_SYN_52);

                // Unregistered after the hand-over, so later shrinker grabs no longer change the
                // rabbid.
                EventManager.Instance.UnregisterListener<GrabEvent>(OnGrab);
                m_itemShrinker.m_userIsPlayer = true;
            }
        }
    }

    private void OnTeleport(GameObject _waypoint)
    {
        if (!m_giftTutoPlayed && _waypoint == m_giftWaypoint)
        {
            TutorialManager.Instance.PlayTutorial(tutorialID.Tuto_Cave_GEN_111);
            m_giftTutoPlayed = true;
            // One-shot: after the first teleport to the gift waypoint, the handler unsubscribes
            // and hides that waypoint's linked waypoints; OnGiftGrab reactivates them.
            itemTeleportGun.OnTeleportToWaypointEvent -= OnTeleport;

            TeleportWaypoint teleportWaypoint = m_giftWaypoint.GetComponent<TeleportWaypoint>();
            for (int i = 0; i != teleportWaypoint.m_linkedWaypoints.Length; ++i)
                teleportWaypoint.m_linkedWaypoints[i].SetActive(false);
        }
    }

    private void OnGiantEventBroadcast(GameplayEvent _event)
    {
        GiantEvent currentEvent = _event as GiantEvent;

        // get giant size event
        if (currentEvent != null && currentEvent.m_giantSize == GiantEvent.shrinkSize.giant)
        {
            // At the final waypoint the giant tutorial plays only once; becoming giant anywhere
            // else replays the other tutorial every time.
            if (GVRHalfHand.Instance.m_curWaypoint.gameObject == m_finalWaypoint && !m_tutoGiantPlayed)
            {
                m_tutoGiantPlayed = true;
                TutorialManager.Instance.PlayTutorial(tutorialID.Tuto_Cave_GEN_224);
            }
            else if (GVRHalfHand.Instance.m_curWaypoint.gameObject != m_finalWaypoint)
            {
                TutorialManager.Instance.PlayTutorial(tutorialID.Tuto_Cave_GEN_114);
            }
        }
    }

    private void OnGiftGrab(GameplayEvent _event)
    {
        if (_event.m_sender == m_giftObject)
        {
            InitShrinkDemo();

            //disable poi
            m_waitPOI.mb_enabled = false;
            //enable lock waypoint
            m_lockedWaypoint.SetActive(true);
            m_lockedWaypoint.GetComponent<TeleportWaypoint>().Reset(_displayHalo: true);

            //enable shader waypoint
            TeleportWaypoint teleportWaypoint = m_giftWaypoint.GetComponent<TeleportWaypoint>();
            for (int i = 0; i != teleportWaypoint.m_linkedWaypoints.Length; ++i)
            {
                teleportWaypoint.m_linkedWaypoints[i].SetActive(true);
                teleportWaypoint.m_linkedWaypoints[i].GetComponent<TeleportWaypoint>().Reset(_displayHalo: true);
            }

            //Deactivate coucou on rabbid
            m_rabbid.mb_immuneCoucou = true;
            TutorialManager.Instance.PlayTutorial(tutorialID.Tuto_Cave_SYN_112, 3.5f);
            // The listener is removed and the pick is saved, so on the next Start the gift is
            // hidden and only the demo is set up.
            EventManager.Instance.UnregisterListener<GiftEvent>(OnGiftGrab);

            SaveData.SetGiftPicked(Levels.BatCave);
        }
    }

    private void InitShrinkDemo()
    {
        // Both Start and OnGiftGrab call this; the flag makes later calls return before the
        // listeners are registered a second time.
        if (m_shrinkDemoInitDone)
            return;

        m_shrinkDemoInitDone = true;

        EventManager.Instance.RegisterListener<GrabEvent>(OnGrab);
        EventManager.Instance.RegisterListener<GiantEvent>(OnGiantEventBroadcast);

        //activate grab giftShrinker poi
        m_grabShrinkerPOI.mb_enabled = true;
    }
}
