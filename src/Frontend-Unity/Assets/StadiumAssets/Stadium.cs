/*
 * Scene controller for the stadium level, exposed through the static Instance set in Start. Good
 * organ notes open rabbid podiums one by one. The last note turns the podiums into dance spots.
 * The hymn end plays the victory sound and, after a congratulation tutorial stops, posts the organ
 * hymn through Wwise. That hymn's end callback frees the podiums and has the code rabbid hold the
 * chameleon gun. Grabbing the gun and then the Code object saves progress and returns to the hub.
 * SaveData flags decide at several points whether these steps still run on a revisit.
 */
using System.Collections;
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using UnityEngine;

public class Stadium : MonoBehaviour
{
    public static Stadium Instance;

    public NPC_Controller m_introRabbid;
    public POI_IntroStadium m_introScreen;
    public POI_IntroStadiumPlayer m_introPlayer;
    public float m_introHelloRepeat;
    public float m_lookAtBeforeHello;
    public CrowdManager m_crowdManager;

    public OrganicOrgan m_organ;

    public POI_Podium[] m_podiums;
    public POI_Dance[] m_dancePOIs;
    public float m_podiumIterationDelay;
    public float m_bringIterationDelay;
    public float m_startBringDelay;

    public POI_StadiumDance m_dance;
    public NPC_PointOfInterest m_waitPOI;
    public NPC_PointOfInterest[] m_waitCat1POIs;

    public POI_Despawn m_despawn;

    public POI_Demo_Chameleon[] m_demoPOIs;
    public itemChameleonGun m_chameleon;
    public NPC_Controller m_bringRabbid;
    public NPC_Controller m_codeRabbid;
    public GameObject m_code;
    public VRStandardAssets.Utils.VRInteractiveItem m_codeItem;
    public POI_BringObject m_bringer;
    public GameObject m_tv;

    [HideInInspector]    public uint m_wwiseVictoryID;
    [HideInInspector]    public uint m_wwiseOrganHymnID;
    [HideInInspector]    public uint m_wwiseOrganHymnIDVar1;
    [HideInInspector]    public uint m_wwiseOrganHymnIDVar2;
    public GameObject m_frFullFlag;
    public GameObject m_frSmallFlag;
    
    public GameObject m_frFullFlagVar1;
    public GameObject m_frSmallFlagVar1;
    
    public GameObject m_frFullFlagVar2;
    public GameObject m_frSmallFlagVar2;

    public CrowdState m_badSoundTempState;
    public CrowdState m_goodSoundTempState;
    public CrowdState m_endState;
    public CrowdState m_organHymnTempState;
    public float m_organHymnTempStateDuration;
    public float m_endDelay;

    public ParticleSystem m_fxTV;
    public float m_victoryDuration;
    public float m_victoryGlowDuration;


    /// <summary>
    /// Set on the first Code grab; it stops BlackBoxReminder and keeps a second grab from
    /// restarting the hub return.
    /// </summary>
    bool m_blackboxGrabbed = false;
    private bool m_poisEnabled = false;
    /// <summary>
    /// Set by DisablePOIs; MoveRabbidsToPodium checks it each iteration and stops opening podiums.
    /// </summary>
    bool mb_codeRabbidEnabled = false;

    tutorialID m_tutoWaitingForEnd = tutorialID.invalid;
    /// <summary>
    /// Becomes true when one of three common tutorials stops; EndCoroutine waits on it before
    /// starting the dance and hymn.
    /// </summary>
    bool m_tutoWaitingForEndCongratulation = false;

    /// <summary>
    /// Gaze time on the code item and when the black-box hint last played. Starting at -75 means
    /// the first hint can fire once Time.time exceeds 10, since 10 - (-75) = 85.
    /// </summary>
    float m_blakcBoxLookAtTimer = 0;
    float m_blakcBoxLookAtLastTime = -75;

    bool m_codeRabbidConnected = false;

    /// <summary>
    /// Shared by BackToHub and BackToHubTimeout so only the first of them to get there calls
    /// loadingManager.BackToHub.
    /// </summary>
    bool m_generalBackToHub = false;

    IEnumerator TutoRevisitMoveToMall()
    {
        yield return Yielders.Get(5f);
        StartCoroutine(AIUtils.PlayTutorial(tutorialID.Tuto_Stadium_GEN_65));
    }
    
    void Start ()
    {
        Instance = this;

        // A revisit with the code already taken: the code object is hidden, and if the world is
        // not saved a hint plays after a 5 s yield.
        if (SaveData.IsCodePicked(Levels.Stadium))
        {
            m_code.SetActive(false);
            if( !SaveData.IsWorldSaved() )
                StartCoroutine( TutoRevisitMoveToMall() );
        }

        if (!SaveData.IsToolUnlocked(InventoryTools.ToolChameleon))
        {
            StartCoroutine(AIUtils.PlayTutorial(tutorialID.Tuto_Stadium_GEN_214, 3f));
        }
        else
        {
            m_chameleon.gameObject.SetActive(false); //cannot use SaveData.IsToolUnlocked(InventoryTools.ToolChameleon) because the tool is unlocked on BringBloobToStadium().
        }

        EventManager.Instance.RegisterListener<GrabEvent>(OnGrabEvent);
        m_organ.OnWrongSoundPlayed += OnMistake;
        m_organ.OnGoodSoundPlayed += OnGoodSound;
        m_organ.OnHymnEnd += OnEnd;
        m_organ.OnLastNote += OnLastNote;

        m_despawn.OnDespawn += OnRabbidDespawn;

        TutorialManager.Instance.OnTutoStop += OnTutoStopped;

        // Podiums stay closed until the first good organ note calls EnableRabbidPOIs.
        m_poisEnabled = false;
        m_organ.HideInstruments();
    }

    void Update()
    {
        // The gaze timer grows only while the code item is hovered and is not reset on look-away.
        // It triggers after 3 s in total, at most once per 85 s, until the chameleon tool is
        // unlocked.
        if (!SaveData.IsToolUnlocked(InventoryTools.ToolChameleon))
        {
            if (m_codeItem.IsOver)
            {
                m_blakcBoxLookAtTimer += Time.deltaTime;
            }
            if (m_blakcBoxLookAtTimer > 3f && Time.time - m_blakcBoxLookAtLastTime > 85f)
            {
                StartCoroutine(AIUtils.PlayTutorial(tutorialID.Tuto_Stadium_GEN_43));
                m_blakcBoxLookAtLastTime = Time.time;
                m_blakcBoxLookAtTimer = 0;
            }
        }
    }

    void OnGrabEvent(GameplayEvent _event)
    {
        GrabEvent l_event = (GrabEvent)_event;

        // First player grab of the chameleon gun, made once by the m_userIsPlayer check. Demo POIs
        // stop, despawn switches to Category3 without respawn, the code rabbid becomes Category3
        // and disconnected, and the reminder loop starts.
        if (l_event.m_take && l_event.m_grabbedObj == m_chameleon.gameObject && l_event.m_sender == GVRHalfHand.Instance.gameObject && !m_chameleon.m_userIsPlayer)
        {
            m_chameleon.m_userIsPlayer = true;
            for (int i = 0; i < m_demoPOIs.Length; ++i)
            {
                m_demoPOIs[i].mb_enabled = false;
            }
            m_despawn.mb_enabled = true;
            m_despawn.mb_respawn = false;
            m_despawn.m_category = NPC_Category.Category3;
            m_codeRabbid.m_category = NPC_Category.Category3;
            m_codeRabbid.m_blackboard.SetValue("Connected", false);

            StartCoroutine(BlackBoxReminder());
        }
        else if (l_event.m_take && l_event.m_grabbedObj.CompareTag("Code") && l_event.m_sender == GVRHalfHand.Instance.gameObject && !m_blackboxGrabbed)
        {
            TutorialManager.Instance.cancelTutorial(tutorialID.Tuto_Stadium_GEN_209);
            TutorialManager.Instance.cancelTutorial(tutorialID.Tuto_Stadium_GEN_210);

            m_blackboxGrabbed = true;
            SaveData.SetCodePicked(Levels.Stadium);
            StopAllCoroutines();
            StartCoroutine(BackToHub());
            StartCoroutine( BackToHubTimeout() );
        }
    }

    /// <summary>
    /// Plays an intro hint, then alternates two hints 8 s and 10 s apart until the black box is
    /// grabbed. The flag is checked after each wait so no new hint starts after a grab.
    /// </summary>
    IEnumerator BlackBoxReminder()
    {
        yield return Yielders.Get(1f);

        yield return StartCoroutine( AIUtils.PlayTutorial(tutorialID.Tuto_Stadium_SYN_91) );

        while (!m_blackboxGrabbed)
        {
            yield return Yielders.Get(8f);
            if (m_blackboxGrabbed) yield break;
            yield return StartCoroutine( AIUtils.PlayTutorial(tutorialID.Tuto_Stadium_GEN_209) );
            yield return Yielders.Get(10f);
            if (m_blackboxGrabbed) yield break;
            yield return StartCoroutine( AIUtils.PlayTutorial(tutorialID.Tuto_Stadium_GEN_210) );
        }
    }

    /// <summary>
    /// A despawned rabbid that still carries something hands the object to the bringer's bringable
    /// list.
    /// </summary>
    void OnRabbidDespawn(NPC_Controller _npc)
    {
        GameObject l_obj = _npc.m_blackboard.GetValue<GameObject>("CarriedObject");
        if (l_obj)
        {
            _npc.RemoveCarriedObject();
            m_bringer.AddBringableObj(l_obj.transform);
        }
    }

    IEnumerator BackToHub()
    {
        GPE_BlackBox blackBox = m_code.GetComponent<GPE_BlackBox>();
        yield return null; //let's one frame happen so the box had the time to get Disabled in CollectablesManager to avoid wrong calculation on the animTime
        // Waits for the black-box animation, then for the return tutorial to finish playing.
        yield return Yielders.Get(blackBox.m_animDuration);
        yield return StartCoroutine( AIUtils.PlayTutorial(tutorialID.Tuto_Stadium_GEN_44) );
        if( !m_generalBackToHub )
        {
            m_generalBackToHub = true;
            loadingManager.Instance.BackToHub();
        }
    }

    /// <summary>
    /// Fallback 19 s after the grab if the hub has not been requested. When the return tutorial is
    /// not playing, it is restarted and the hub loads 8 s later.
    /// </summary>
    IEnumerator BackToHubTimeout()
    {
        yield return Yielders.Get( 19f );
        if( !m_generalBackToHub )
        {
            if( !TutorialManager.Instance.IsPlaying( tutorialID.Tuto_Stadium_GEN_44 ) )
            {
                m_generalBackToHub = true;
                TutorialManager.Instance.cancelTutorial( tutorialID.Tuto_Stadium_GEN_44 );
                TutorialManager.Instance.PlayTutorial( tutorialID.Tuto_Stadium_GEN_44 );
                yield return Yielders.Get( 8f );
                loadingManager.Instance.BackToHub();
            }
        }
    }

    public void OnTutoStopped( tutorialID _tutoID )
    {
        if (_tutoID == m_tutoWaitingForEnd)
        {
            m_tutoWaitingForEnd = tutorialID.invalid;
        }
        else if ( _tutoID == tutorialID.Tuto_Common_SYN_157 ||
                  _tutoID == tutorialID.Tuto_Common_SYN_156 ||
                  _tutoID == tutorialID.Tuto_Common_SYN_155 )
        {
            m_tutoWaitingForEndCongratulation = true;
        }
    }

    /// <summary>
    /// Frees the category-1 wait POIs before podiums start opening.
    /// </summary>
    void EnableRabbidPOIs()
    {
        m_poisEnabled = true;
        for (int i = 0; i < m_waitCat1POIs.Length; ++i)
        {
            m_waitCat1POIs[i].mb_enabled = false;
        }
        StartCoroutine(MoveRabbidsToPodium());
    }

    public void EnableBringPOIs()
    {
        m_bringer.mb_enabled = true;
    }

    /// <summary>
    /// Opens podiums in order, each only after an NPC has reached it and it is active, with
    /// m_podiumIterationDelay between them. For example, with a 2 s delay, podium 1 opens at least
    /// 2 s after podium 0 became active.
    /// </summary>
    IEnumerator MoveRabbidsToPodium()
    {
        for( int i = 0; i < m_podiums.Length && !mb_codeRabbidEnabled; ++i)
        {
            m_podiums[i].mb_enabled = true;
            while (m_podiums[i].m_npcController == null) yield return null;// WARNING: Risque de boucle infini ?
            while (!m_podiums[i].active) yield return null;// WARNING: Risque de boucle infini ?
            yield return Yielders.Get(m_podiumIterationDelay);
        }
    }

    void OnMistake()
    {
        // Both crowd reactions last 2 s.
        m_crowdManager.SetTemporaryState(m_badSoundTempState, 2f);
    }

    void OnGoodSound()
    {
        // Only the first good note opens the podiums; later notes just refresh the crowd state.
        if (!m_poisEnabled)
        {
            EnableRabbidPOIs();
        }
        m_introPlayer.m_instrumentPlayed = true;
        m_introPlayer.m_instrumentPlayed = true;
        m_crowdManager.SetTemporaryState(m_goodSoundTempState, 2f);
    }

    void OnLastNote()
    {
        if( !SaveData.IsCodePicked( Levels.Stadium ) )
            StartCoroutine( DisablePOIs() );
    }

    /// <summary>
    /// Switches the intro off and the wait POI on. Once the bring rabbid's snap bone has no
    /// children, each podium occupant is told to drop its object and the podiums are turned into
    /// dance spots.
    /// </summary>
    IEnumerator DisablePOIs()
    {
        m_introPlayer.mb_enabled = false;
        m_introScreen.mb_enabled = false;
        m_waitPOI.mb_enabled = true;
        while (m_bringRabbid.m_animRefs.m_snapBone.childCount > 0) yield return null;// WARNING: Risque de boucle infini ?

        mb_codeRabbidEnabled = true;
        for (int i = 0; i < m_podiums.Length; ++i)
        {
            NPC_Controller l_rabbid = m_podiums[i].m_npcController;
            if (l_rabbid)
            {
                l_rabbid.m_blackboard.SetValue("DropCarriedObject", true);
            }
            m_podiums[i].mb_enabled = false;
            // The two loops index each other's arrays, so m_podiums and m_dancePOIs need the same
            // length.
            m_podiums[i].m_nextPOI = m_dancePOIs[i];
        }

        for (int i = 0; i < m_dancePOIs.Length; ++i)
        {
            m_dancePOIs[i].SetComplete();
            m_dancePOIs[i].mb_keepSameController = false;
            m_dancePOIs[i].m_npcController = null;
            m_dancePOIs[i].mb_enabled = true;
            m_dancePOIs[i].m_pauseDance = true;
            m_dancePOIs[i].m_nextPOI = m_podiums[i];
            // Each dance spot takes its podium's pose, with dancing paused and capped at index 1
            // until EndCoroutine unpauses it.
            m_dancePOIs[i].transform.position = m_podiums[i].transform.position;
            m_dancePOIs[i].transform.rotation = m_podiums[i].transform.rotation;
            m_dancePOIs[i].m_maxDanceIndex = 1;
        }
        m_bringer.mb_enabled = false;
        m_despawn.mb_enabled = true;
    }

    /// <summary>
    /// Runs on the organ's hymn end: victory sound on the TV, TV effect, crowd end state, then the
    /// ending sequence.
    /// </summary>
    void OnEnd()
    {
        AkSoundEngine.PostEvent(m_wwiseVictoryID, m_tv );
        m_fxTV.Play();
        m_crowdManager.UpdateState(m_endState);
        StartCoroutine( EndCoroutine() );
    }

    

    /// <summary>
    /// On a first visit, hands over from the wait POI to the stadium dance and waits m_endDelay
    /// until it is active. The intro rabbid stays immune until a congratulation tutorial stops,
    /// plus 1.5 s. Dances then resume and the organ hymn variant chosen by the music sheet is
    /// posted.
    /// </summary>
    IEnumerator EndCoroutine()
    {
        if (!SaveData.IsCodePicked(Levels.Stadium))
        {
            m_waitPOI.mb_enabled = false;
            m_waitPOI.SetComplete();
            m_dance.mb_enabled = true;
        }
        yield return Yielders.Get(m_endDelay);
        if (!SaveData.IsCodePicked(Levels.Stadium))
        {
            while (!m_dance.active) yield return null;// WARNING: Risque de boucle infini ?
        }

        m_introRabbid.mb_immuneCoucou = true;
        m_introRabbid.mb_immuneHit = true;

        while ( !m_tutoWaitingForEndCongratulation ) yield return null;
        yield return Yielders.Get(1.5f);

        m_introRabbid.mb_immuneCoucou = false;
        m_introRabbid.mb_immuneHit = false;

        m_dance.m_startDance = true;
        for (int i = 0; i < m_dancePOIs.Length; ++i)
        {
            m_dancePOIs[i].m_pauseDance = false;
        }

        // A sheet value other than 0, 1 or 2 posts no hymn, so OnOrganHymnEnd does not run and the
        // chameleon hand-off does not happen.
        switch (SaveData.MusiqueSheetGet())
        {
            case 0:
                AkSoundEngine.PostEvent( m_wwiseOrganHymnID, m_tv, (uint)AkCallbackType.AK_EndOfEvent, OnOrganHymnEnd, null );
                break;
            case 1:
                AkSoundEngine.PostEvent( m_wwiseOrganHymnIDVar1, m_tv, (uint)AkCallbackType.AK_EndOfEvent, OnOrganHymnEnd, null );
                break;
            case 2:
                AkSoundEngine.PostEvent( m_wwiseOrganHymnIDVar2, m_tv, (uint)AkCallbackType.AK_EndOfEvent, OnOrganHymnEnd, null );
                break;
        }
        
        
        if (!SaveData.IsCodePicked(Levels.Stadium))
        {
            m_bringer.mb_enabled = true;
        }
    }

    /// <summary>
    /// Wwise end-of-event callback: hides the full flag matching the music sheet, then finishes the
    /// intro screen POI.
    /// </summary>
    public void OnClassicHymnEnd( object in_cookie, AkCallbackType in_type, object in_info )
    {
        if ( in_type == AkCallbackType.AK_EndOfEvent )
        {
            switch( SaveData.MusiqueSheetGet() )
            {
                case 0:
                    m_frFullFlag.SetActive(false);
                    break;
                case 1:
                    m_frFullFlagVar1.SetActive(false);
                    break;
                case 2:
                    m_frFullFlagVar2.SetActive(false);
                    break;
            }
            m_introScreen.FinishPOI();
        }
    }

    /// <summary>
    /// Organ hymn end: a timed crowd state plays and the dance stops. On a first visit, the podiums
    /// take over from the dance POIs again. While the chameleon tool is locked, the code rabbid
    /// appears holding the gun and listens for a hit or a coucou.
    /// </summary>
    void OnOrganHymnEnd( object in_cookie, AkCallbackType in_type, object in_info )
    {
        if ( in_type == AkCallbackType.AK_EndOfEvent )
        {
            m_crowdManager.SetTemporaryState(m_organHymnTempState, m_organHymnTempStateDuration);
            m_fxTV.Stop(); //ends the glow FX
            m_dance.m_stopDance = true;
            if (!SaveData.IsCodePicked(Levels.Stadium))
            {
                for (int i = 0; i < m_podiums.Length; ++i)
                {
                    m_dancePOIs[i].mb_enabled = false;
                    m_podiums[i].mb_enabled = true;
                }
            }

            if (!SaveData.IsToolUnlocked(InventoryTools.ToolChameleon))
            {
                m_codeRabbid.gameObject.SetActive(true);
                // The gun is put on the Interactive layer before the code rabbid grabs it by its
                // pivot.
                m_chameleon.gameObject.layer = (int)Constant.Layer.Interactive;
                m_codeRabbid.GrabStart(m_chameleon.gameObject, AIUtils.FindPivotInChildren(m_chameleon.transform));
                m_codeRabbid.RegisterListener<HitEvent>(OnCodeRabbidConnection);
                m_codeRabbid.RegisterListener<CoucouEvent>(OnCodeRabbidConnection);

                StartCoroutine(ConnectionReminder());
            }
        }
    }

    /// <summary>
    /// Hints 7 s after the hand-off, then every 20 s until the rabbid is connected or the tool is
    /// unlocked.
    /// </summary>
    IEnumerator ConnectionReminder()
    {
        yield return Yielders.Get(7f);
        if (m_codeRabbidConnected) yield break;

        StartCoroutine(AIUtils.PlayTutorial(tutorialID.Tuto_Stadium_GEN_90));
        while (true)
        {
            yield return Yielders.Get(20f);
            if (m_codeRabbidConnected || SaveData.IsToolUnlocked(InventoryTools.ToolChameleon)) yield break;
            StartCoroutine(AIUtils.PlayTutorial(tutorialID.Tuto_Stadium_GEN_159));
        }
    }

    private void OnCodeRabbidConnection(GameplayEvent _event)
    {
        // A hit and a coucou both count as connecting. Both listeners are removed so this runs
        // once, and pending connection hints are cancelled.
        HitEvent l_hitEvent = _event as HitEvent;
        CoucouEvent l_coucouEvent = _event as CoucouEvent;
        if (l_hitEvent != null || l_coucouEvent != null)
        {
            m_codeRabbidConnected = true;
            m_codeRabbid.UnregisterListener<HitEvent>(OnCodeRabbidConnection);
            m_codeRabbid.UnregisterListener<CoucouEvent>(OnCodeRabbidConnection);
            TutorialManager.Instance.cancelTutorial(tutorialID.Tuto_Stadium_GEN_90);
            TutorialManager.Instance.cancelTutorial(tutorialID.Tuto_Stadium_GEN_159);
        }
    }
}
