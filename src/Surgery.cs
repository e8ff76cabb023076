/*
 * Runs a surgery mini-game. Start places the mini-game POIs on a ring around the player's initial
 * teleport waypoint and builds a pool of good and bad items. It also registers for give, grab,
 * teleport, tutorial-stop and yes events. NPCs join through AddRabbid, and SelectItem gives each
 * one a random free item. onAnswer compares the player's yes or no with that item's good flag and
 * counts good and bad answers. Good answers let more rabbids start showing items, and reaching
 * m_goodAnswerToWin triggers the win, which can later activate the roaming rabbid or the code
 * rabbid. Tutorial coroutines chain through TutoPlayAndWait, which polls a shared field that
 * OnTutoStopped clears.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine.UI;
using System.Collections;

public class Surgery : MonoBehaviour
{
    /// <summary>
    /// Inspector group for the first rabbid. Start puts its m_POI_Surgery first in m_POI_MiniGame,
    /// and IntroSequence drops m_POI_Wait and enables m_POI_Intro once the player is on the table.
    /// </summary>
    [System.Serializable]
    public class SurgeryIntro
    {
        public NPC_Controller m_rabbid = null;

        public NPC_PointOfInterest m_POI_Wait = null;
        public POI_SurgeryIntro m_POI_Intro = null;
        public POI_SurgeryMiniGame m_POI_Surgery = null;
    }

    /// <summary>
    /// Inspector group for each further rabbid. OnGoodAnswer drops its wait POI and lets its
    /// surgery POI show items once the good-answer count reaches m_NbGoodAnswerToPlay, or
    /// m_RevisitNbGoodAnswerToPlay when isRevisit is true.
    /// </summary>
    [System.Serializable]
    public class SurgeryRabbid
    {
        public NPC_Controller m_rabbid = null;

        public NPC_PointOfInterest m_POI_Wait = null;
        public POI_SurgeryMiniGame m_POI_Surgery = null;

        public int m_NbGoodAnswerToPlay;
        public int m_RevisitNbGoodAnswerToPlay;
    }

    public bool m_debugOneRabbid = false;

    public bool m_debugEnableCodeRabbidOnStart = false;
    public bool m_winAtStart = false;

    /// <summary>
    /// Singleton set in Awake, so if several instances exist, the last one to wake is the one
    /// returned.
    /// </summary>
    private static Surgery m_instance = null;
    /// <summary>
    /// Running offset handed out by GetWinDesynchro; it only grows.
    /// </summary>
    private float m_winDesynchro = 0f;

    /// <summary>
    /// Together with m_forceGoodItem, this narrows the index range SelectItem draws from;
    /// OnGoodAnswer advances the pair from good-only to bad-only to unrestricted.
    /// </summary>
    private bool m_forceBadItem = false;

    public SurgeryIntro m_SurgeryIntro = null;
    public SurgeryRabbid[] m_SurgeryRabbid = null;

    /// <summary>
    /// Filled in Start: the intro rabbid's POI at index 0, then one POI per SurgeryRabbid entry in
    /// array order.
    /// </summary>
    List<POI_SurgeryMiniGame> m_POI_MiniGame = null;
    public bool m_introDialogPlayed = false;

    bool m_IntroSequenceCompleted = false;
    /// <summary>
    /// Last give event received, kept so GrabPlier can mark it grabbed after the look timeout
    /// coroutine succeeds.
    /// </summary>
    private GiveEvent m_giveEvent;

    [Header("____CODE____")]
    [SerializeField]
    POI_Demo_GrabTool[] m_codePOIs = null;
    [SerializeField]
    GameObject m_code = null;
    public GameObject m_plier;
    [SerializeField]
    NPC_Controller m_codeRabbid;
    [SerializeField]
    POI_Despawn m_otherRabbidDespawnPOI = null;
    Coroutine m_takeToolCoroutine = null;
    public bool m_clickToGrabTool = false;

    [Header("____GIFT____")]
    [SerializeField]
    GameObject m_gift = null;
    [SerializeField]
    NPC_Controller m_roamingRabbid;

    [Header("____ITEMS____")]
    public GameObject[] m_goodItems;
    public GameObject[] m_badItems;
    public List<SurgeryItem> m_itemsList;
    /// <summary>
    /// Parallel to m_itemsList: false while the item at that index is assigned to a rabbid.
    /// SelectItem sets it and freeItem clears it.
    /// </summary>
    private bool[] m_itemAvailable;
    /// <summary>
    /// The smoke, appear and disappear FX arrays are indexed by an int the caller passes;
    /// playAppearFx callers pass an eSurgicalSheetLayers value.
    /// </summary>
    public GameObject[] m_FX_smoke;
    public GameObject[] m_FX_appear;
    public GameObject[] m_FX_disappear;

    [Header("____FEEDBACKS____")]
    [SerializeField]
    UI_ScorePoints m_scorePoints = null;
    private bool m_UI_ScoreStarted = false;
    public FX_ECG_Screen m_ECG_Screen;

    public Renderer m_tutoScreenRenderer = null;
    public GameObject m_SurgicalSheet = null;
    private Animator m_SurgicalSheetAnimator = null;

    /// <summary>
    /// Tutorial id that TutoPlayAndWait is blocked on; invalid means nothing is awaited. Only one
    /// id is held, so a second wait started meanwhile overwrites the first.
    /// </summary>
    tutorialID m_tutoWaitingForEnd = tutorialID.invalid;
    /// <summary>
    /// Call counter for TutoWaveAtCodeRabbid; 0 means the first tutorial has not played yet.
    /// </summary>
    private int m_tutoYellAtCodeRabbidSequence = 0;
    /// <summary>
    /// Time.time of the last GEN_29 tutorial, used for a 30 second cooldown.
    /// </summary>
    private float m_nodYesToCodeRabbidLastTime = 0f;
    /// <summary>
    /// Even values play GEN_187 and odd values play GEN_188 in TutoGrabCode.
    /// </summary>
    private int m_tutoGrabCodeSequence = 0;
    private bool m_isCodeGrabbed = false;
    public bool m_tutoYesPlaying = false;
    public bool m_tutoNoPlaying = false;

    public bool m_tutoYesNeeded = true;
    public bool m_tutoNoNeeded = true;

    public string AnimName_Hit_Default;
    public string AnimName_Hit_Sleeping;
    public string AnimName_Hit_ShowingItem;
    public string AnimName_ChameleonStealObj;

    [HideInInspector]
    public int RBD_Anim_Hit_Default;
    [HideInInspector]
    public int RBD_Anim_Hit_Sleeping;
    [HideInInspector]
    public int RBD_Anim_Hit_ShowingItem;
    [HideInInspector]
    public int RBD_Anim_ChameleonStealObj;

    [Header("____MINIGAME____")]
    public Vector3 m_itemSpawnLocalOffset = new Vector3(0, 0.5f, -0.25f);
    public float m_showDurationBeforeAsking = 1.0f;

    public float m_askLookedHysteresis = 0.5f;

    public float m_SearchingDuration = 3.0f;
    public float m_endingAnimDuration = 3.0f;
    public int m_goodAnswerToWin = 10;

    /// <summary>
    /// True on a first visit so the first items are good ones; Start clears it on revisit.
    /// </summary>
    private bool m_forceGoodItem = true;

    public bool m_PlayIntroPOI = true;

    /// <summary>
    /// Horizontal distance from the initial waypoint at which Start places each mini-game POI.
    /// </summary>
    public float m_POI_MiniGamePlayerOffset = 1.68f;
    public float m_POI_CrouchPlayerOffset = 0.5f;

    /// <summary>
    /// Rabbids currently in the mini-game, added and removed by AddRabbid and RemoveRabbid and
    /// updated every frame by UpdatePlayerHere.
    /// </summary>
    private List<sRabbid> m_rabbids = new List<sRabbid>();
    /// <summary>
    /// One slot per sheet layer (Center, Right, Left). Each weight drives animator layer index + 1
    /// in UpdateSurgicalSheetShaking.
    /// </summary>
    private bool[] m_surgicalSheetShaking = new bool[3];
    private float[] m_surgicalSheetShakingWeight = new float[3];

    public static Surgery Instance
    {
        get { return m_instance; }
    }

    void Awake()
    {
        m_instance = this;
    }

    public bool canPlayIntro()
    {
        return m_PlayIntroPOI;
    }
    /// <summary>
    /// A revisit means the code for this level is already marked picked in save data.
    /// </summary>
    bool isRevisit()
    {
        return SaveData.IsCodePicked(Levels.Surgery);
    }

    /// <summary>
    /// Setup order matters: POIs are placed before any rabbid uses them, items are hidden and
    /// marked available before SelectItem can run, and the intro coroutine starts last.
    /// </summary>
    void Start()
    {
        m_POI_MiniGame = new List<POI_SurgeryMiniGame>();
        m_POI_MiniGame.Add(m_SurgeryIntro.m_POI_Surgery);

        TeleportWaypoint initWaypoint = GVRHalfHand.Instance.m_initTeleportWaypoint;

        foreach (SurgeryRabbid tmp_rabbid in m_SurgeryRabbid)
        {
            m_POI_MiniGame.Add(tmp_rabbid.m_POI_Surgery);
        }

        foreach (POI_SurgeryMiniGame tmp_POI in m_POI_MiniGame)
        {
            // Rotates the waypoint's forward by the POI's sheet angle around up and flattens it.
            // For example, a waypoint at (2, 1, 3) facing +z with angle 0 puts the POI at (2, 0,
            // 4.68), facing -z back toward the waypoint.
            float angle = tmp_POI.m_POI_SurgicalSheetAngle;

            Vector3 direction = Quaternion.AngleAxis(angle, Constant.Vector3.up) * initWaypoint.transform.forward;
            direction.y = 0f;
            direction.Normalize();

            tmp_POI.transform.rotation = Quaternion.LookRotation(-direction);

            Vector3 waypointPos = initWaypoint.transform.position;
            waypointPos.y = 0f;

            Vector3 poiPos = waypointPos + direction * m_POI_MiniGamePlayerOffset;

            tmp_POI.transform.position = poiPos;

            // Called after the transform is final, so positions derived from it use the new
            // placement.
            tmp_POI.computePositions();
        }

        if (m_SurgicalSheet != null)
        {
            m_SurgicalSheetAnimator = m_SurgicalSheet.GetComponent<Animator>();
        }

        GVRHalfHand.Instance.RegisterListener<GiveEvent>(OnGiveEvent);
        EventManager.Instance.RegisterListener<GrabEvent>(OnGrabEvent);
        m_win = false;
        m_goodAnswers = 0;
        m_badAnswers = 0;

        // Good items are added before bad ones, so indices below m_goodItems.Length are good and
        // the rest are bad; the forced ranges in SelectItem depend on this order.
        m_itemsList = new List<SurgeryItem>();
        for (int i = 0; i < m_goodItems.Length; ++i)
        {
            GameObject item = m_goodItems[i].gameObject;
            item.layer = (int)Constant.Layer.Interactive;
            SurgeryItem tmp_surgeryItem = new SurgeryItem();
            tmp_surgeryItem.m_item = item;
            tmp_surgeryItem.m_initPos = item.transform.position;
            tmp_surgeryItem.m_initScale = item.transform.localScale;
            tmp_surgeryItem.m_isGood = true;
            m_itemsList.Add(tmp_surgeryItem);
        }

        for (int i = 0; i < m_badItems.Length; ++i)
        {
            GameObject item = m_badItems[i].gameObject;
            item.layer = (int)Constant.Layer.Interactive;
            SurgeryItem tmp_surgeryItem = new SurgeryItem();
            tmp_surgeryItem.m_item = item;
            tmp_surgeryItem.m_initPos = item.transform.position;
            tmp_surgeryItem.m_initScale = item.transform.localScale;
            tmp_surgeryItem.m_isGood = false;
            m_itemsList.Add(tmp_surgeryItem);
        }

        // Every item starts available and hidden; SelectItem activates one when a rabbid needs it.
        m_itemAvailable = new bool[m_itemsList.Count];

        for (int i = 0; i < m_itemsList.Count; ++i)
        {
            m_itemAvailable[i] = true;
            m_itemsList[i].m_item.SetActive(false);
        }

        // On revisit, the code object is hidden and the first item is no longer forced good.
        if (isRevisit())
        {
            m_code.SetActive(false);
            m_forceGoodItem = false;
        }

        // Falls back to the ECG screen's renderer when no tutorial screen renderer is assigned.
        if (m_tutoScreenRenderer == null && m_ECG_Screen != null)
            m_tutoScreenRenderer = m_ECG_Screen.GetComponent<Renderer>();
        TutorialManager.Instance.setScreenSource(m_tutoScreenRenderer);
        TutorialManager.Instance.OnTutoStop += OnTutoStopped;
        itemTeleportGun.OnTeleportToWaypointEvent += OnTeleport;
        // Applies the initial waypoint's PEZ rule after a 0.5 s delay.
        StartCoroutine(InitPEZCoroutine());

        YesNoRecognizer.Instance.OnYes += OnYesCB;
        StartCoroutine(IntroSequence());
    }

    /// <summary>
    /// Mirrors each registration made in Start and resets the hand's plier raycast flag.
    /// </summary>
    void OnDestroy()
    {
        GVRHalfHand.Instance.UnregisterListener<GiveEvent>(OnGiveEvent);
        EventManager.Instance.UnregisterListener<GrabEvent>(OnGrabEvent);
        itemTeleportGun.OnTeleportToWaypointEvent -= OnTeleport;
        TutorialManager.Instance.OnTutoStop -= OnTutoStopped;
        GVRHalfHand.Instance.m_raycastToGrabPliersInSurgery = false;

        YesNoRecognizer.Instance.OnYes -= OnYesCB;
    }

    /// <summary>
    /// Starts the tutorial and records its id, then checks every 0.1 s. The loop only ends once
    /// OnTutoStopped receives that same id and resets the field to invalid.
    /// </summary>
    IEnumerator TutoPlayAndWait(tutorialID _tutoid)
    {
        TutorialManager.Instance.PlayTutorial(_tutoid);
        m_tutoWaitingForEnd = _tutoid;
        while (m_tutoWaitingForEnd != tutorialID.invalid)
            yield return Yielders.Get(0.1f);
    }

    public void OnTutoStopped(tutorialID _tutoID)
    {
        if (_tutoID == m_tutoWaitingForEnd)
            m_tutoWaitingForEnd = tutorialID.invalid;
    }

    /// <summary>
    /// With the intro enabled, it waits 5 s and disables the intro POI. It then plays a first-visit
    /// or revisit tutorial, waits until the player is on the table at normal size, then drops the
    /// wait POI and enables the intro POI. Otherwise it goes straight to Playing and lets the intro
    /// rabbid show items.
    /// </summary>
    private IEnumerator IntroSequence()
    {
        if (canPlayIntro())
        {
            yield return Yielders.Get(5f);

            if (m_SurgeryIntro.m_POI_Intro != null)
            {
                m_SurgeryIntro.m_POI_Intro.Disable();
            }

            if (!isRevisit())
            {
                // When the remote tool is unlocked, the grab-code reminders run in parallel and
                // the intro does not wait for them.
                if (SaveData.IsToolUnlocked(InventoryTools.ToolRemote))
                {
                    StartCoroutine(TutoGrabCode(2f));
                }
                else
                    yield return TutoPlayAndWait(tutorialID.Tuto_Surgery_GEN_17);
            }
            else
            {
                // On revisit, GEN_64 plays only when no gift can be activated and the world is not
                // saved; otherwise nothing plays.
                if (!GPE_Gift.CanActivateGift(Levels.Surgery))
                {
                    if (!SaveData.IsWorldSaved())
                    {
                        yield return TutoPlayAndWait(tutorialID.Tuto_Surgery_GEN_64);
                    }
                }
            }

            m_introDialogPlayed = true;

            // m_isPlayerSurgeryAllowed is refreshed every frame by UpdatePlayerHere, so this waits
            // for the player to reach the table at normal size.
            while (!m_isPlayerSurgeryAllowed)
            {
                yield return null;
            }

            if (m_SurgeryIntro.m_POI_Wait != null)
            {
                m_SurgeryIntro.m_POI_Wait.Disable();
                m_SurgeryIntro.m_POI_Wait.TryDeactivate();
            }

            if (m_SurgeryIntro.m_POI_Intro != null)
            {
                m_SurgeryIntro.m_POI_Intro.Enable();
            }
        }
        else
        {
            m_introDialogPlayed = true;
            SetIntroSequenceCompleted();

            if (m_SurgeryIntro.m_POI_Wait != null)
            {
                m_SurgeryIntro.m_POI_Wait.Disable();
                m_SurgeryIntro.m_POI_Wait.TryDeactivate();
            }

            if (m_SurgeryIntro.m_POI_Surgery != null)
            {
                m_SurgeryIntro.m_POI_Surgery.SetCanShowItems();
            }
        }
    }

    /// <summary>
    /// Repeats alternating reminders with a random 10 to 20 s gap. m_isCodeGrabbed is only checked
    /// at the top of each pass, so a pass already in its wait finishes first.
    /// </summary>
    IEnumerator TutoGrabCode(float _startCooldown=2f)
    {
        yield return Yielders.Get(_startCooldown);
        while (!m_isCodeGrabbed)
        {
            if (m_tutoGrabCodeSequence % 2 == 0)
                yield return TutoPlayAndWait(tutorialID.Tuto_Surgery_GEN_187);
            else
                yield return TutoPlayAndWait(tutorialID.Tuto_Surgery_GEN_188);
            ++m_tutoGrabCodeSequence;
            float timer = UnityEngine.Random.Range(10.0f, 20.0f);
            yield return Yielders.Get(timer);
        }
    }

    /// <summary>
    /// The first call plays GEN_27 and jumps the counter to 3. Later calls play GEN_28 when the
    /// counter is a multiple of 3, then increment it. Calls 2, 5 and 8 play, while calls 3, 4, 6
    /// and 7 do not.
    /// </summary>
    public void TutoWaveAtCodeRabbid()
    {
        if (m_tutoYellAtCodeRabbidSequence == 0)
        {
            TutorialManager.Instance.PlayTutorial(tutorialID.Tuto_Surgery_GEN_27);
            m_tutoYellAtCodeRabbidSequence = 3;
        }
        else
        {
            if (m_tutoYellAtCodeRabbidSequence % 3 == 0)
            {
                TutorialManager.Instance.PlayTutorial(tutorialID.Tuto_Surgery_GEN_28);
            }
            ++m_tutoYellAtCodeRabbidSequence;
        }
    }

    public void CancelTutoWaveAtCodeRabbid()
    {
        TutorialManager.Instance.cancelTutorial(tutorialID.Tuto_Surgery_GEN_27, 0.0f);
        TutorialManager.Instance.cancelTutorial(tutorialID.Tuto_Surgery_GEN_28, 0.0f);
    }

    /// <summary>
    /// The last time starts at 0, so no GEN_29 plays until more than 30 s after the game starts,
    /// and at most one plays every 30 s after that.
    /// </summary>
    public void TutoSayYesToCodeRabbid()
    {
        if (Time.time - m_nodYesToCodeRabbidLastTime > 30.0f)
        {
            TutorialManager.Instance.PlayTutorial(tutorialID.Tuto_Surgery_GEN_29);
            m_nodYesToCodeRabbidLastTime = Time.time;
        }
    }

    /// <summary>
    /// Wired to the yes recognizer in Start; a recognized yes cancels the pending GEN_29 prompt at
    /// once.
    /// </summary>
    void OnYesCB()
    {
        TutorialManager.Instance.cancelTutorial(tutorialID.Tuto_Surgery_GEN_29, 0.0f);
    }

    void OnNoCB()
    {
    }

    /// <summary>
    /// After the plier is taken, SYN_80 plays in full and then the grab-code reminder loop starts.
    /// </summary>
    IEnumerator TutoPliersJustGrabbed()
    {
        yield return TutoPlayAndWait(tutorialID.Tuto_Surgery_SYN_80);
        yield return StartCoroutine(TutoGrabCode(2f));
    }

    void UnlockNextMiniGame()
    {
        PlayerManager.Instance.m_SurgeryComplete = true;
    }

    /// <summary>
    /// Only gives of the plier matter. When m_clickToGrabTool is set, nothing happens here and the
    /// grab comes through OnGrabEvent instead.
    /// </summary>
    void OnGiveEvent(GameplayEvent _event)
    {
        m_giveEvent = (GiveEvent)_event;
        if (m_giveEvent.m_giveObject == m_plier)
        {
            if (m_clickToGrabTool)
            {
                // necessary to wait for click on tool to grab it
            }
            else
            {
                StartCoroutine(takeToolLookOnly());
            }
        }
    }

    /// <summary>
    /// Counts down from the code rabbid's give timeout. The first frame its look timer reaches 1,
    /// the plier is grabbed; if the time runs out first, the coroutine ends without a grab.
    /// </summary>
    IEnumerator takeToolLookOnly()
    {
        float timeOut = m_codeRabbid.m_config.m_giveTimeOut;
        while (timeOut > 0)
        {
            timeOut -= Time.deltaTime;
            if (m_codeRabbid.m_isLookedTimer >= 1)
            {
                GrabPlier(true);
                break;
            }

            yield return null;
        }
    }

    /// <summary>
    /// Only acts when _auto is true. It relies on m_giveEvent having been stored by OnGiveEvent.
    /// </summary>
    public void GrabPlier(bool _auto)
    {
        if (_auto)
        {
            m_giveEvent.mb_grabbed = true;
            GVRHalfHand.Instance.GrabObject(m_plier);
        }
    }

    /// <summary>
    /// Hands the plier over: cancels SYN_232, starts the follow-up tutorials and stops raycasting
    /// to the plier. Switching the code rabbid to Category3 stops later plier grab events from
    /// matching the first branch of OnGrabEvent.
    /// </summary>
    void OnPlierGrab()
    {
        TutorialManager.Instance.cancelTutorial(tutorialID.Tuto_Surgery_SYN_232, 0.0f);
        StartCoroutine(TutoPliersJustGrabbed());
        m_plier.layer = (int)Constant.Layer.IgnoreRaycast;
        GVRHalfHand.Instance.stopRaycastToGrabPliersInSurgery();
        m_otherRabbidDespawnPOI.mb_enabled = true;
        m_codeRabbid.m_category = NPC_Category.Category3;

        // If the code rabbid is at a grab-tool demo POI, that demo is stopped before every code
        // POI is disabled.
        Transform oldPOI = m_codeRabbid.m_blackboard.GetValue<Transform>("PointOfInterest");
        if (oldPOI != null)
        {
            POI_Demo_GrabTool oldPOIGrabTool = oldPOI.GetComponent<POI_Demo_GrabTool>();
            if (oldPOIGrabTool != null)
            {
                oldPOIGrabTool.StopDemoCoroutine();
            }
        }

        for (int i = 0; i < m_codePOIs.Length; ++i)
        {
            m_codePOIs[i].mb_enabled = false;
        }
    }

    /// <summary>
    /// The three branches are exclusive, checked in order, and each requires the grab to come from
    /// the player's hand object.
    /// </summary>
    void OnGrabEvent(GameplayEvent _event)
    {
        GrabEvent grabEvent = (GrabEvent)_event;

        // Pier grabbed
        if (grabEvent.m_grabbedObj == m_plier && grabEvent.m_sender == GVRHalfHand.Instance.gameObject && m_codeRabbid.m_category == NPC_Category.RabbidCode)
        {
            OnPlierGrab();
            // OnPlierGrab runs its state changes before the hand takes the plier.
            GVRHalfHand.Instance.GrabObject(m_plier);
        }
        // Code grabbed
        else if (!SaveData.IsCodePicked(Levels.Surgery) && grabEvent.m_grabbedObj.CompareTag("Code") && grabEvent.m_sender == GVRHalfHand.Instance.gameObject)
        {
            // Saving first makes the !IsCodePicked test fail for any later code grab, so
            // CodePicked starts once. It waits 2.5 s, plays GEN_30, then returns to the hub.
            SaveData.SetCodePicked(Levels.Surgery);
            StartCoroutine(CodePicked());
            m_isCodeGrabbed = true;
        }
        // Gift grabbed
        else if (grabEvent.m_grabbedObj.CompareTag("Gift") && grabEvent.m_sender == GVRHalfHand.Instance.gameObject)
        {
            m_otherRabbidDespawnPOI.mb_enabled = true;
        }
    }

    IEnumerator CodePicked()
    {
        yield return Yielders.Get(2.5f);
        yield return TutoPlayAndWait(tutorialID.Tuto_Surgery_GEN_30);
        loadingManager.Instance.BackToHub();
    }

    /// <summary>
    /// One-time guard: the score maximum, ECG start and monitor sound happen only on the first
    /// call.
    /// </summary>
    public void startScoreUI()
    {
        if (m_UI_ScoreStarted == false)
        {
            if (m_scorePoints != null)
            {
                m_scorePoints.SetScoreMax(m_goodAnswerToWin);

                m_scorePoints.ReadyNext();
            }

            if (m_ECG_Screen != null)
            {
                m_ECG_Screen.StartECG();

                AkSoundEngine.PostEvent("Play_Sfx_SurgeryMonitor_On", m_ECG_Screen.gameObject);
            }

            m_UI_ScoreStarted = true;
        }
    }

    /// <summary>
    /// -1 stands for no item and matches the -1 test in freeItem.
    /// </summary>
    private void ResetSurgeryFlags(NPC_Controller _npc)
    {
        _npc.m_blackboard.SetValue("IsWaitingAnswer", false);
        _npc.m_blackboard.SetValue("IsListeningToPlayer", false);
        _npc.m_blackboard.SetValue("IsGoodItem", false);
        _npc.m_blackboard.SetValue("ItemIndex", -1);
        _npc.m_blackboard.SetValue("OldItemIndex", -1);
        _npc.m_blackboard.SetValue("SurgeryIsUnderSheet", false);
    }

    /// <summary>
    /// Null returns false. The same NPC added twice gets two entries, and each RemoveRabbid call
    /// removes one.
    /// </summary>
    public bool AddRabbid(NPC_Controller _npc)
    {
        if (_npc != null)
        {
            sRabbid tmp_rabbid = new sRabbid();
            tmp_rabbid.m_npcController = _npc;
            tmp_rabbid.m_actor = _npc.gameObject;

            _npc.mb_immuneHit = true;
            _npc.m_animator.applyRootMotion = false;
            _npc.m_blackboard.SetValue("Roaming", false);
            _npc.m_blackboard.SetValue("Surgery", true);
            _npc.m_animator.SetBool(_npc.m_animConfig.PARAM_SurgeryMinGame, true);

            ResetSurgeryFlags(_npc);

            m_rabbids.Add(tmp_rabbid);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Ignores -1 and any index at or past the item count.
    /// </summary>
    public void freeItem(int _itemIndex)
    {
        if (_itemIndex != -1 && _itemIndex < m_itemsList.Count)
        {
            m_itemAvailable[_itemIndex] = true;
        }
    }

    /// <summary>
    /// Returns right after Remove. Continuing the foreach over the modified list would make the
    /// enumerator throw.
    /// </summary>
    public bool RemoveRabbid(NPC_Controller _npc, bool _roaming)
    {
        foreach (sRabbid tmp_rabbid in m_rabbids)
        {
            if (tmp_rabbid.m_npcController == _npc)
            {
                m_rabbids.Remove(tmp_rabbid);

                _npc.m_blackboard.SetValue("Roaming", _roaming);

                _npc.mb_immuneHit = false;
                _npc.m_animator.applyRootMotion = true;

                // The item is freed before ResetSurgeryFlags overwrites ItemIndex with -1;
                // reversing the order would leave the item marked taken.
                int itemIndex = _npc.m_blackboard.GetValue<int>("ItemIndex");
                freeItem(itemIndex);
                _npc.m_blackboard.SetValue("Surgery", false);
                _npc.m_animator.SetBool(_npc.m_animConfig.PARAM_SurgeryMinGame, false);

                ResetSurgeryFlags(_npc);

                return true;
            }
        }

        return false;
    }

    public int GetRabbidsCount()
    {
        return m_rabbids.Count;
    }

    [Header("____INTERNAL____")]
    public MiniGameState m_miniGameState = MiniGameState.None;
    public MiniGameState m_oldMiniGameState = MiniGameState.None;
    float m_miniGameStateTimer = 0;

    public int m_goodAnswers = 0;
    public int m_badAnswers = 0;

    public bool m_win = false;

    /// <summary>
    /// Keeps the previous state and restarts the state timer on every change, even to the same
    /// state.
    /// </summary>
    void SetMiniGameState(MiniGameState _state)
    {
        m_oldMiniGameState = m_miniGameState;
        m_miniGameState = _state;
        m_miniGameStateTimer = 0;
    }

    public void SetIntroSequenceStarted()
    {
        SetMiniGameState(MiniGameState.IntroSequence);
    }

    public void SetIntroSequenceCompleted()
    {
        SetMiniGameState(MiniGameState.Playing);
        m_IntroSequenceCompleted = true;
    }

    public bool IsIntroSequenceCompleted()
    {
        return m_IntroSequenceCompleted;
    }

    [Header("____DEBUG____")]
    public bool m_useDebugTextUI = false;
    public GameObject m_debugUI;
    public GameObject m_debugForcedItem;
    public bool m_debugAutoPlay = false;
    public Vector3 m_debugUILocalOffset = new Vector3(0, 1f, 0);
    private int m_debugAutoPlayItemIndex = 3;

    public bool m_isPlayerSurgeryAllowed = false;
    public bool m_wasPlayerSurgeryAllowed = false;
    public bool m_isPlayerOnSurgicalTable = true;
    public bool m_isPlayerNormalSize = true;


    /// <summary>
    /// Surgery is allowed only when the player stands on the initial waypoint at normal size. On a
    /// change, a snore mute or unmute event is posted; every frame the flag is pushed to each
    /// rabbid's blackboard and animator.
    /// </summary>
    void UpdatePlayerHere()
    {
        m_wasPlayerSurgeryAllowed = m_isPlayerSurgeryAllowed;
        m_isPlayerOnSurgicalTable = GVRHalfHand.Instance.m_curWaypoint == GVRHalfHand.Instance.m_initTeleportWaypoint;
        m_isPlayerNormalSize = GVRHalfHand.Instance.m_playerShrinkSize == GiantEvent.shrinkSize.normal;

        m_isPlayerSurgeryAllowed = m_isPlayerOnSurgicalTable && m_isPlayerNormalSize;

        if (m_isPlayerSurgeryAllowed != m_wasPlayerSurgeryAllowed)
        {
            AkSoundEngine.PostEvent(m_isPlayerSurgeryAllowed ? "Mute_Vox_Rabbid_Snore" : "UnMute_Vox_Rabbid_Snore", Camera.main.gameObject);
        }

        foreach (sRabbid tmp_rabbid in m_rabbids)
        {
            tmp_rabbid.m_npcController.m_blackboard.SetValue("SurgeryPlayerHere", m_isPlayerSurgeryAllowed);
            tmp_rabbid.m_npcController.m_animator.SetBool(tmp_rabbid.m_npcController.m_animConfig.PARAM_SurgeryPlayerHere, m_isPlayerSurgeryAllowed);
        }
    }

    /// <summary>
    /// Half a second after Start, the PEZ is set as if the player had just arrived at the initial
    /// waypoint.
    /// </summary>
    IEnumerator InitPEZCoroutine()
    {
        yield return Yielders.Get(0.5f);
        OnTeleport(GVRHalfHand.Instance.m_initTeleportWaypoint.gameObject);
    }
    /// <summary>
    /// Waits one frame before turning the PEZ off.
    /// </summary>
    IEnumerator DisablePEZOnSurgicalTable()
    {
        yield return null;
        GVRHalfHand.Instance.getArmchair().ActivePez(false);
    }

    /// <summary>
    /// On the surgical table the PEZ is turned off a frame later. On any other waypoint it follows
    /// the save-data unlock.
    /// </summary>
    void OnTeleport(GameObject _newWaypoint)
    {
        TeleportWaypoint waypoint = _newWaypoint.GetComponent<TeleportWaypoint>();
        if (waypoint == GVRHalfHand.Instance.m_initTeleportWaypoint)
        {
            // After a teleport, the PEZHIP attachment is buggy
            StartCoroutine(DisablePEZOnSurgicalTable());
        }
        else
        {
            bool pezUnlocked = SaveData.IsPEZUnlocked();
            GVRHalfHand.Instance.getArmchair().ActivePez(pezUnlocked);
        }
    }

    /// <summary>
    /// Player state is refreshed first, so the mini-game and sheet updates see this frame's values.
    /// </summary>
    void Update()
    {
        UpdatePlayerHere();
        MiniGameUpdate();
        UpdateSurgicalSheetShaking();
    }

    /// <summary>
    /// Only Playing does anything: if any mini-game POI is inactive, it returns before the state
    /// timer advances for that frame. Every other state just advances the timer.
    /// </summary>
    void MiniGameUpdate()
    {
        switch (m_miniGameState)
        {
            case MiniGameState.None:
                break;
            case MiniGameState.IntroSequence:
                break;
            case MiniGameState.Playing:
                foreach (POI_SurgeryMiniGame tmp_POI in m_POI_MiniGame)
                {
                    if (!tmp_POI.IsActive()) { return; }
                }
                break;
            case MiniGameState.Win:
            case MiniGameState.Lose:
                break;
            case MiniGameState.Leaving:
                break;
            case MiniGameState.Complete:
                break;
        }

        m_miniGameStateTimer += Time.deltaTime;
    }

    /// <summary>
    /// Picks a random available item that is not the rabbid's previous item or the chameleon gun's
    /// current munition. It records it on the blackboard and animator, shows it with FX, then moves
    /// it next to the rabbid.
    /// </summary>
    public void SelectItem(NPC_Controller _npcController, eSurgicalSheetLayers _layer)
    {
        GameObject existingItem = null;

        if (GVRHalfHand.Instance.m_grabbedObject != null && AIUtils.IsChameleon(GVRHalfHand.Instance.m_grabbedObject))
        {
            itemChameleonGun itemGun = GVRHalfHand.Instance.m_grabbedObject.GetComponent<itemChameleonGun>();
            if (itemGun != null)
            {
                existingItem = itemGun.CurrentMunition;
            }
        }

        if (m_itemsList.Count > 0)
        {
            GameObject item = null;
            int oldItemIndex = _npcController.m_blackboard.GetValue<int>("ItemIndex");
            _npcController.m_blackboard.SetValue("OldItemIndex", oldItemIndex);

            // Forced good draws from [0, good count), forced bad from [good count, total),
            // otherwise from the whole list. With 4 good and 3 bad items, forced bad draws 4 to 6.
            // The range must hold an index that passes every test, as the loops keep drawing until
            // one does.
            int i = -1;
            do
            {
                do
                {
                    if (m_forceGoodItem)
                        i = UnityEngine.Random.Range(0, m_goodItems.Length);
                    else if (m_forceBadItem)
                        i = UnityEngine.Random.Range(m_goodItems.Length, m_itemsList.Count);
                    else
                        i = UnityEngine.Random.Range(0, m_itemsList.Count);
                }
                while (!m_itemAvailable[i] || i == oldItemIndex);
            }
            while (m_itemsList[i].m_item == existingItem);

            // Marks the item taken; onAnswer later reads IsGoodItem to judge the player's answer.
            m_itemAvailable[i] = false;
            _npcController.m_blackboard.SetValue("ItemIndex", i);

            bool isGoodItem = m_itemsList[i].m_isGood;
            _npcController.m_blackboard.SetValue("IsGoodItem", isGoodItem);
            _npcController.m_animator.SetBool(_npcController.m_animConfig.PARAM_SurgeryIsGoodItem, isGoodItem);
            item = m_itemsList[i].m_item;
            item.SetActive(true);

            // pour pez
            if(SaveData.IsPEZUnlocked())
            {
                // When PEZ is unlocked, each stanag is asked to release the item, and the item is
                // activated again whenever one reports a release.
                foreach (Stanag stan in GVRHalfHand.Instance.getArmchair().m_stanag)
                {
                    if (stan.releaseItem(item))
                    {
                        item.SetActive(true);
                    }
                }
            }

            ParticleSystem[] particuleSystems = item.GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem tmp_particuleSystem in particuleSystems)
            {
                tmp_particuleSystem.Play();
            }
            // The sheet layer's enum value picks the m_FX_disappear entry; an index at or past the
            // array length plays nothing.
            int itemIndex = (int)_layer;
            playAppearFx(eFxPoufMode.FxPoufMode_Disappear, itemIndex, item.transform.position);

            StartCoroutine(despawnItem(_npcController, item));

            _npcController.m_blackboard.SetValue("TargetObject", item.transform);
        }
    }

    /// <summary>
    /// Flattens the position unless _keepY is set and pushes it 0.1 toward the player. For example,
    /// (1, 2, 0) with the player at (4, 5, 4) becomes (1, 0, 0), direction (0.6, 0, 0.8), and ends
    /// at (1.06, 0, 0.08). With _keepY, the direction's y is zeroed so the push stays horizontal.
    /// </summary>
    public void playSmokeFx(int fxIndex, Vector3 _fxPos, bool _keepY = false)
    {
        Vector3 fxPos = _fxPos;
        if (!_keepY)
        {
            fxPos.y = 0f;
        }

        Vector3 playerPlanarPos = GVRHalfHand.Instance.getArmchair().transform.position;
        playerPlanarPos.y = 0f;

        Vector3 dirToPlayer = playerPlanarPos - fxPos;
        if (_keepY)
        {
            dirToPlayer.y = 0f;
        }

        dirToPlayer.Normalize();

        // On le sort du sol
        fxPos += dirToPlayer * 0.1f;

        // An out-of-range index or a missing FX does nothing, and the sound posts only when a
        // particle system is found.
        if (fxIndex < m_FX_smoke.Length && m_FX_smoke[fxIndex] != null)
        {
            m_FX_smoke[fxIndex].transform.position = fxPos;

            ParticleSystem tmp_particuleSystem = m_FX_smoke[fxIndex].GetComponentInChildren<ParticleSystem>();

            if (tmp_particuleSystem != null)
            {
                tmp_particuleSystem.Play();

                AkSoundEngine.PostEvent("Play_Sfx_Object_Disappear", m_FX_smoke[fxIndex]);
            }
        }
    }

    public enum eFxPoufMode
    {
        FxPoufMode_Appear,
        FxPoufMode_Disappear,
    }

    /// <summary>
    /// Same placement as playSmokeFx but with a 0.05 push, using the appear or disappear table
    /// chosen by _mode.
    /// </summary>
    public void playAppearFx(eFxPoufMode _mode, int fxIndex, Vector3 _fxPos, bool _keepY = false)
    {
        Vector3 fxPos = _fxPos;
        if(!_keepY)
        {
            fxPos.y = 0f;
        }

        Vector3 playerPlanarPos = GVRHalfHand.Instance.getArmchair().transform.position;
        playerPlanarPos.y = 0f;

        Vector3 dirToPlayer = playerPlanarPos - fxPos;
        if (_keepY)
        {
            dirToPlayer.y = 0f;
        }

        dirToPlayer.Normalize();

        // On le sort du sol
        fxPos += dirToPlayer * 0.05f;
        GameObject[] fxTab = _mode == eFxPoufMode.FxPoufMode_Appear ? m_FX_appear : m_FX_disappear;

        if (fxIndex < fxTab.Length && fxTab[fxIndex] != null)
        {
            fxTab[fxIndex].transform.position = fxPos;

            ParticleSystem tmp_particuleSystem = fxTab[fxIndex].GetComponentInChildren<ParticleSystem>();

            if (tmp_particuleSystem != null)
            {
                tmp_particuleSystem.Play();

                AkSoundEngine.PostEvent("Play_Sfx_Object_Disappear", fxTab[fxIndex]);
            }
        }
    }

    /// <summary>
    /// Waits 0.5 s, then places the item from the rabbid's position. With the default offset (0,
    /// 0.5, -0.25), that is 0.5 along its forward axis and 0.25 down its up axis.
    /// </summary>
    private IEnumerator despawnItem(NPC_Controller _npcController, GameObject model)
    {
        yield return Yielders.Get(0.5f);
        Vector3 pos = _npcController.gameObject.transform.position;
        pos += m_itemSpawnLocalOffset.x * _npcController.gameObject.transform.right;
        pos += m_itemSpawnLocalOffset.y * _npcController.gameObject.transform.forward;
        pos += m_itemSpawnLocalOffset.z * _npcController.gameObject.transform.up;
        model.transform.position = pos;
    }

    /// <summary>
    /// Returns the current value, then grows it by a random 0.2 to 0.5. The first call returns 0,
    /// and a second call might return 0.3, so each caller gets a later stagger.
    /// </summary>
    public float GetWinDesynchro()
    {
        float value = m_winDesynchro;
        float newValue = UnityEngine.Random.Range(0.2f, 0.5f);
        m_winDesynchro += newValue;
        return value;
    }

    /// <summary>
    /// m_win is set first so onAnswer ignores answers from here on. Every POI is told of the win,
    /// the state moves to Win, and surgery is marked complete.
    /// </summary>
    void OnMiniGameWin()
    {
        m_win = true;

        foreach (POI_SurgeryMiniGame tmp_POI in m_POI_MiniGame)
        {
            tmp_POI.OnMiniGameWin();
        }

        SetMiniGameState(MiniGameState.Win);

        StartCoroutine(EndGameRabbidSpawning());

        UnlockNextMiniGame();

        if (m_ECG_Screen != null)
        {
            m_ECG_Screen.StopECG();

            AkSoundEngine.PostEvent("Play_Jingle_Surgery_Win", m_ECG_Screen.gameObject);
        }

        if (m_scorePoints != null)
        {
            m_scorePoints.ShowScoreMedal();
        }
    }

    /// <summary>
    /// After 10 s: with the code already picked, the roaming rabbid appears. Otherwise the code
    /// rabbid appears only if the remote tool is still locked, and if neither holds, nothing is
    /// spawned.
    /// </summary>
    IEnumerator EndGameRabbidSpawning()
    {
        float delay = 10f;
        yield return Yielders.Get(delay);
        if (SaveData.IsCodePicked(Levels.Surgery))
        {
            m_roamingRabbid.gameObject.SetActive(true);
        }
        else if(!SaveData.IsToolUnlocked(InventoryTools.ToolRemote))
        {
            EnableCodeRabbid();
        }
    }

    void EnableCodeRabbid()
    {
        m_codeRabbid.gameObject.SetActive(true);
        m_plier.layer = (int)Constant.Layer.Default;
    }

    /// <summary>
    /// Uses &gt;=, so once a rabbid's threshold is reached, its wait POI and surgery POI calls
    /// repeat on every later good answer. With m_NbGoodAnswerToPlay 3, they first run on the third
    /// good answer.
    /// </summary>
    void OnGoodAnswer()
    {
        if (m_scorePoints != null)
        {
            m_scorePoints.AddSuccess();
        }

        m_goodAnswers++;

        for (int i = 0; i < m_SurgeryRabbid.Length; ++i)
        {
            int nbGoodAnswerNeededToShowItem = isRevisit() ? m_SurgeryRabbid[i].m_RevisitNbGoodAnswerToPlay : m_SurgeryRabbid[i].m_NbGoodAnswerToPlay;
            if (m_goodAnswers >= nbGoodAnswerNeededToShowItem)
            {
                m_SurgeryRabbid[i].m_POI_Wait.Disable();
                m_SurgeryRabbid[i].m_POI_Wait.TryDeactivate();

                m_SurgeryRabbid[i].m_POI_Surgery.SetCanShowItems();
            }
        }

        if (m_goodAnswers >= m_goodAnswerToWin)
        {
            OnMiniGameWin();
        }

        // Force progression: a good answer while forced good switches to forced bad, and the next
        // good answer removes forcing. Bad answers never change it.
        if (m_forceGoodItem)
        {
            m_forceGoodItem = false;
            m_forceBadItem = true;
        }
        else if (m_forceBadItem)
        {
            m_forceBadItem = false;
        }
    }

    void OnBadAnswer()
    {
        if (m_scorePoints != null)
        {
            m_scorePoints.AddError();
        }

        if(m_ECG_Screen)
            m_ECG_Screen.ErrorFeedback();

        m_badAnswers++;
    }

    /// <summary>
    /// An answer is good when _yes matches the item: yes to a good item or no to a bad item.
    /// Answers are ignored after the win or while the player is off the table or not at normal
    /// size.
    /// </summary>
    public void onAnswer(NPC_Controller _controller, bool _yes)
    {
        if (m_win)
            return;

        if (!m_isPlayerSurgeryAllowed)
        {
            return;
        }

        if (_controller.m_blackboard.GetValue<bool>("IsGoodItem") == _yes)
        {
            OnGoodAnswer();
        }
        else
        {
            OnBadAnswer();
        }
    }

    /// <summary>
    /// The first three values index the sheet shake arrays and the FX arrays; None is 3, which
    /// falls outside the three-slot shake arrays.
    /// </summary>
    public enum eSurgicalSheetLayers
    {
        SurgicalSheetCenter,
        SurgicalSheetRight,
        SurgicalSheetLeft,
        None,
    }

    /// <summary>
    /// Indices at or past the array length, such as None, are ignored.
    /// </summary>
    public void SetSurgicalSheetShaking(eSurgicalSheetLayers _layer, bool _bShaking)
    {
        int layerIndex = (int)_layer;
        if (layerIndex < m_surgicalSheetShaking.Length)
            m_surgicalSheetShaking[layerIndex] = _bShaking;
    }

    /// <summary>
    /// Each weight moves toward 1 while shaking and toward 0 otherwise at 1 per second, clamped to
    /// [0, 1]. A weight of 0.4 reaches 0.7 after 0.3 s of shaking. Weight i drives animator layer i
    /// + 1, leaving base layer 0 untouched.
    /// </summary>
    void UpdateSurgicalSheetShaking()
    {
        for (int i = 0; i < m_surgicalSheetShaking.Length; ++i)
        {
            if (m_surgicalSheetShaking[i])
            {
                m_surgicalSheetShakingWeight[i] += Time.deltaTime;

                m_surgicalSheetShakingWeight[i] = Mathf.Min(m_surgicalSheetShakingWeight[i], 1.0f);
            }
            else
            {
                m_surgicalSheetShakingWeight[i] -= Time.deltaTime;

                m_surgicalSheetShakingWeight[i] = Mathf.Max(m_surgicalSheetShakingWeight[i], 0.0f);
            }

            if (m_SurgicalSheetAnimator)
            {
                m_SurgicalSheetAnimator.SetLayerWeight(i + 1, m_surgicalSheetShakingWeight[i]);
            }
        }
    }

    public enum MiniGameState
    {
        None,
        IntroSequence,
        Playing,
        Win,
        Lose,
        Leaving,
        Complete,
    }

    /// <summary>
    /// Per-NPC record held in m_rabbids; AddRabbid fills the actor and controller.
    /// </summary>
    public class sRabbid
    {
        public GameObject m_actor;
        public NPC_Controller m_npcController;
        public GameObject m_debugUI;
        public Text m_debugText;
    }

    /// <summary>
    /// A struct, so m_itemsList[i] returns a copy: fields can be read through the indexer but must
    /// be changed by assigning a whole new value back to the list.
    /// </summary>
    public struct SurgeryItem
    {
        public GameObject m_item;
        public bool m_isGood;
        public Vector3 m_initPos;
        public Vector3 m_initScale;
    }
}
