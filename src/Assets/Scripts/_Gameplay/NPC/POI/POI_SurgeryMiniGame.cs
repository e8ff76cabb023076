/*
 * Runs one NPC through a surgery mini-game at this point of interest. Each active frame,
 * UpdateActive drives a state machine: CheckEnding, Search, ShowItem and WaitAnswer, then
 * PutInside or Swallow after a voice yes/no, and Dance then Finished once the game is won.
 * Animator parameters and blackboard keys carry the shared state. SetState raises animator flags,
 * and animation markers handled in OnAnimEvent report back when the NPC is under the sheet,
 * showing an item, waiting or done. The Surgery singleton picks items, scores answers and holds
 * the tutorial flags. OnActivate subscribes to voice, tutorial, hit, flee, grab and giant-size
 * events; OnDeactivate removes them, drops any held item and clears every flag.
 */
using UnityEngine;
using System.Collections;

public class POI_SurgeryMiniGame : NPC_PointOfInterest
{
    /// <summary>
    /// WaitAnswer, PutInside and Swallow have no per-frame logic; they are left through
    /// OnAnsweredMe or the MRK_Surgery_Stop marker, which sends the state back to CheckEnding.
    /// </summary>
    public enum POI_Surgery_State
    {
        None,
        CheckEnding,
        Search,
        ShowItem,
        WaitAnswer,
        PutInside,
        Swallow,
        Dance,
        Finished,
    }

    [Header("____DEBUG____")]
    public POI_Surgery_State m_state = POI_Surgery_State.None;
    public POI_Surgery_State m_oldState = POI_Surgery_State.None;

    public float  m_POI_SurgicalSheetAngle;

    private bool m_canSpawnItem = false;
    /// <summary>
    /// Zeroed by SetState and advanced at the end of UpdateState; CheckEnding reads it to wait one
    /// second before choosing the next step.
    /// </summary>
    private float m_stateTimer = 0;
    private float m_SearchingDuration = 0;
    /// <summary>
    /// Latched once the player has looked at the NPC for more than a second while an item is shown;
    /// TutoLeftRight then gives up before playing its hint.
    /// </summary>
    private bool	m_cancelTutoLookLeftRight = false;

    /// <summary>
    /// Set when the dance time runs out; any later entry into Dance goes straight to Finished
    /// instead of retriggering the animation.
    /// </summary>
    private bool m_danceAnimPlayed = false;
    private bool m_isDancing = false;
    /// <summary>
    /// Advances only after the MRK_IsDancing marker has set m_isDancing, so the dance length is
    /// measured from that marker rather than from entering Dance.
    /// </summary>
    private float m_isDancingTimer = 0;
    private bool m_IsShowingItem = false;

    private float m_ShowingDuration = 0.0f;
    /// <summary>
    /// Set as soon as WinSequence starts and never cleared here; while true, the MRK_Surgery_Stop
    /// marker no longer returns the state to CheckEnding.
    /// </summary>
    private bool m_win = false;
    /// <summary>
    /// Holds the running WinSequence, so OnMiniGameWin cannot start it a second time; WinSequence
    /// clears it when it ends.
    /// </summary>
    private Coroutine m_winCoroutine = null;
    /// <summary>
    /// Copied into the animator's PARAM_DanceIndex just before the win dance starts.
    /// </summary>
    public int m_danceIndex = 0;

    /// <summary>
    /// Set when the player turns giant while the NPC is under the sheet; deactivation then waits
    /// for the MRK_Crawl_Backward_Stop marker.
    /// </summary>
    private bool m_playerGiantExitSheet = false;
    /// <summary>
    /// Set by the swallow and put-inside markers; only when one of them is set does
    /// MRK_Surgery_Stop report an answer to Surgery.
    /// </summary>
    private bool m_hasSwallow = false;
    private bool m_hasPutInside = false;
    
    /// <summary>
    /// Selects which sheet Surgery shakes, which sheet SelectItem draws from, and which side's
    /// left/right tutorial plays.
    /// </summary>
    public Surgery.eSurgicalSheetLayers m_surgicalSheetLayer = Surgery.eSurgicalSheetLayers.None;
    public POI_Despawn m_Despawn_POI = null;

    /// <summary>
    /// Set on entering Finished; IsComplete copies it into the inherited completion flag.
    /// </summary>
    private bool mb_finished = false;
    /// <summary>
    /// Counts items selected in Search; the left/right tutorial only runs when this is exactly 1.
    /// </summary>
    private int m_itemCpt = 0;

   
    /// <summary>
    /// Refuses the point while the player is off the surgical table or at giant size; otherwise the
    /// base class decides.
    /// </summary>
    protected override  bool IsAvailable()
    {
        if (!Surgery.Instance.m_isPlayerOnSurgicalTable)
        {
            return false;
        }

        if (GVRHalfHand.Instance.m_playerShrinkSize == GiantEvent.shrinkSize.giant)
        {
            return false;
        }

        return base.IsAvailable();
    }

    protected override void Start()
    {
        base.Start();

        // Clears the inherited giant-mode cancel flag; giant size changes are instead handled by
        // OnGiantEventBroadcast, which can defer deactivation.
        m_cancelByGiantMode = false;
    }

    private Vector3 m_surgeryPos;
    private Vector3 m_dirToPlayer;
    private float m_crawlDistance;
    private Vector3 m_crawlPosition;

    /// <summary>
    /// Sets the surgery spot to this transform and the crawl spot on the flat line towards the
    /// armchair, stopping m_POI_CrouchPlayerOffset short of it. Example: surgery at (0,1,0),
    /// armchair at (3,0,4) flattened to (3,1,4), distance 5, offset 1.5 gives crawl distance 3.5
    /// and crawl position (2.1,1,2.8). An offset larger than the distance makes the crawl distance
    /// negative and puts the spot behind the surgery position. Both values stay at the origin until
    /// this runs.
    /// </summary>
    public void computePositions()
    {
        m_surgeryPos = transform.position;

        Vector3 playerPos = GVRHalfHand.Instance.getArmchair().transform.position;
        // Uses the surgery height so the direction and distance are horizontal only.
        playerPos.y = m_surgeryPos.y;
        m_dirToPlayer = playerPos - m_surgeryPos;
        float dist = m_dirToPlayer.magnitude;
        m_dirToPlayer.Normalize();
        m_crawlDistance = dist - Surgery.Instance.m_POI_CrouchPlayerOffset;
        m_crawlPosition = m_surgeryPos + m_crawlDistance * m_dirToPlayer;
    }

    /// <summary>
    /// Until this is called, Search never selects an item, animation markers are ignored and wins
    /// are not started.
    /// </summary>
    public void SetCanShowItems()
    {
		Enable();
        m_canSpawnItem = true;
    }
    
    public bool CanSpawnItem()
    {
        return m_canSpawnItem;
    }
    
    /// <summary>
    /// mb_immuneCoucou is raised for as long as this point holds the NPC; OnDeactivate lowers it
    /// again.
    /// </summary>
    public override void Reserve(NPC_Controller _controller)
    {
        base.Reserve(_controller);

		m_npcController.mb_immuneCoucou = true;
    }
    
    /// <summary>
    /// Subscriptions made here are exactly mirrored in OnDeactivate; the NPC is registered with
    /// Surgery before the first state is set.
    /// </summary>
    protected override void OnActivate()
    {
        YesNoRecognizer.Instance.OnYes += OnYesCB;
        YesNoRecognizer.Instance.OnNo += OnNoCB;

		TutorialManager.Instance.OnTutoStop += OnTutoStopped;

        m_npcController.RegisterListener<AnimEvent>(OnAnimEvent);
        m_npcController.RegisterListener<HitEvent>(OnHitEvent);
        m_npcController.RegisterListener<FleeEvent>(OnFleeEvent);

        EventManager.Instance.RegisterListener<GrabEvent>(OnGrabEvent);
        EventManager.Instance.RegisterListener<GiantEvent>(OnGiantEventBroadcast);

        Surgery.Instance.AddRabbid(m_npcController);
        
        // Entering CheckEnding clears the per-item flags and starts the score UI, so each
        // activation begins from a clean cycle.
        SetState(POI_Surgery_State.CheckEnding);

        SetRabbidDestinationSurgery();

        // SetRabbidDestinationSurgery just cleared this flag; setting it back keeps
        // UpdateRabbidPosition from moving the NPC until a crawl marker sets a new destination.
        m_introSkipSnap = true;
        
        m_npcController.m_animator.SetBool(m_npcController.m_animConfig.PARAM_SurgeryRabbidIsOnPOI, true);
        m_npcController.m_animator.SetBool(m_npcController.m_animConfig.PARAM_SurgeryRabbidIsOnSleepPos, false);
        
        base.OnActivate();
    }
    
    /// <summary>
    /// Unsubscribes before touching state, so no voice, hit or marker callback can re-enter the
    /// cycle while it is being torn down.
    /// </summary>
    protected override void OnDeactivate()
    {
        YesNoRecognizer.Instance.OnYes -= OnYesCB;
        YesNoRecognizer.Instance.OnNo -= OnNoCB;

        TutorialManager.Instance.OnTutoStop -= OnTutoStopped;

        m_npcController.UnregisterListener<AnimEvent>(OnAnimEvent);
        m_npcController.UnregisterListener<HitEvent>(OnHitEvent);
        m_npcController.UnregisterListener<FleeEvent>(OnFleeEvent);

        EventManager.Instance.UnregisterListener<GrabEvent>(OnGrabEvent);
        EventManager.Instance.UnregisterListener<GiantEvent>(OnGiantEventBroadcast);

		m_npcController.mb_immuneCoucou = false;

        // Returns any target or carried item to its slot and frees it before the NPC is removed
        // from Surgery.
        UngrabItem();

        Surgery.Instance.SetSurgicalSheetShaking(m_surgicalSheetLayer, false);

        // mb_interrupted is forwarded so Surgery can tell an interrupted stay from a normal end.
        Surgery.Instance.RemoveRabbid(m_npcController, mb_interrupted);

        ResetSequenceFlags();

        m_npcController.m_animator.SetBool(m_npcController.m_animConfig.PARAM_SurgeryRabbidIsOnPOI, false);
        m_npcController.m_animator.SetBool(m_npcController.m_animConfig.PARAM_SurgeryRabbidIsOnSleepPos, false);
        
        m_playerGiantExitSheet = false;
        
        // None has no per-frame logic, so UpdateState does nothing until OnActivate sets
        // CheckEnding again.
        SetState(POI_Surgery_State.None);
        
        base.OnDeactivate();
    }
    
    /// <summary>
    /// Clears both the animator and blackboard sides of the question; hit and flee call this, so an
    /// interrupted question has to be asked and answered again.
    /// </summary>
    private void ResetAnswerFlags()
    {
        m_npcController.m_animator.SetBool(m_npcController.m_animConfig.PARAM_SurgeryAsk, false);
        m_npcController.m_animator.SetBool(m_npcController.m_animConfig.PARAM_Yes, false);
        m_npcController.m_animator.SetBool(m_npcController.m_animConfig.PARAM_No, false);
		m_npcController.m_blackboard.SetValue("IsWaitingAnswer", false);
		m_npcController.m_blackboard.SetValue("Yes", false);
		m_npcController.m_blackboard.SetValue("No", false);
		m_npcController.m_blackboard.SetValue("Answered", false);
    }
    
    /// <summary>
    /// Clears everything tied to one item: answer, swallow and put-inside flags, search and show
    /// timers, dance and win parameters, good-item flag, item ownership and the under-sheet flag.
    /// </summary>
    private void ResetSequenceFlags()
    {
        ResetAnswerFlags();
        
        m_hasSwallow = false;
        m_hasPutInside = false;
        m_npcController.m_blackboard.SetValue("CarriedObjectStolen", false);

        m_npcController.m_animator.SetBool(m_npcController.m_animConfig.PARAM_SurgerySearch, false);
        m_SearchingDuration = 0.0f;
        
        m_npcController.m_animator.SetBool(m_npcController.m_animConfig.PARAM_SurgeryShow, false);
        m_IsShowingItem = false;
        m_ShowingDuration = 0.0f;
        
        m_npcController.m_animator.SetBool(m_npcController.m_animConfig.PARAM_StartDance, false);
        m_npcController.m_animator.SetBool(m_npcController.m_animConfig.PARAM_StopDance, false);
        m_npcController.m_animator.SetBool(m_npcController.m_animConfig.PARAM_SurgeryWin, false);
        
        m_npcController.m_blackboard.SetValue("IsGoodItem", false);  
        m_npcController.m_animator.SetBool(m_npcController.m_animConfig.PARAM_SurgeryIsGoodItem, false);
        
        m_npcController.m_animator.SetBool(m_npcController.m_animConfig.PARAM_SurgeryHasItem, false);
        
        m_npcController.m_blackboard.SetValue("SurgeryIsUnderSheet", false);  
    }
    

    /// <summary>
    /// Waits 1.5 seconds, then acts only for the first item when a sheet side is set. It polls each
    /// frame until the player has looked away for at least one second, and quits if the controller
    /// is gone or the player has already looked long enough while the item was shown. The hint
    /// played depends on the sheet side.
    /// </summary>
    private IEnumerator		TutoLeftRight()
    {
        yield return Yielders.Get(1.5f);

        if (m_surgicalSheetLayer != Surgery.eSurgicalSheetLayers.None && m_itemCpt == 1 && m_npcController != null)
        {
            while (m_npcController != null && m_npcController.m_blackboard.GetValue<float>("IsNotLookedTimer") < 1)
            {
                yield return null;
            }

            if (m_cancelTutoLookLeftRight || m_npcController == null)
            {
                yield break;
            }

            if (m_surgicalSheetLayer == Surgery.eSurgicalSheetLayers.SurgicalSheetRight)
            {
                TutorialManager.Instance.PlayTutorial(tutorialID.Tuto_Surgery_GEN_25);
            }
            else if (m_surgicalSheetLayer == Surgery.eSurgicalSheetLayers.SurgicalSheetLeft)
            {
                TutorialManager.Instance.PlayTutorial(tutorialID.Tuto_Surgery_GEN_26);
            }
        }
    }

    /// <summary>
    /// Plays the looping hint matching the expected answer: the yes hint for a good item, the no
    /// hint otherwise. The Playing flags on Surgery stop a second NPC from restarting a hint
    /// already running, and the Needed flags are cleared in OnAnsweredMe.
    /// </summary>
    private void TutoYesNo()
    {
        if (m_npcController != null)
		{
			bool isGood = m_npcController.m_blackboard.GetValue<bool>("IsGoodItem");

			if (isGood)
			{
				if (Surgery.Instance.m_tutoYesNeeded && !Surgery.Instance.m_tutoYesPlaying)
				{
					Surgery.Instance.m_tutoYesPlaying = true;
					TutorialManager.Instance.PlayTutorial(tutorialID.Tuto_Surgery_GEN_22_23_24);
				}
			}
			else
			{				
				if (Surgery.Instance.m_tutoNoNeeded && !Surgery.Instance.m_tutoNoPlaying)
				{
					Surgery.Instance.m_tutoNoPlaying = true;
					TutorialManager.Instance.PlayTutorial(tutorialID.Tuto_Surgery_GEN_20_21);
				}
			}
		}
    }

    /// <summary>
    /// Yields every frame until OnTutoStopped reports the same tutorial id, which sets the wait
    /// field back to invalid.
    /// </summary>
    private IEnumerator		TutoPlayAndWait(tutorialID _tutoid)
    {
        TutorialManager.Instance.PlayTutorial(_tutoid);

		m_tutoWaitingForEnd = _tutoid;
		while (m_tutoWaitingForEnd != tutorialID.invalid)
		{
			yield return false;
		}
    }

    /// <summary>
    /// Only the awaited tutorial ends the wait; stops for other ids are ignored.
    /// </summary>
    public void	OnTutoStopped(tutorialID _tutoID)
    {
		if (_tutoID == m_tutoWaitingForEnd)
		{
			m_tutoWaitingForEnd = tutorialID.invalid;
		}
    }

	/// <summary>
	/// invalid means no tutorial is being awaited.
	/// </summary>
	tutorialID				m_tutoWaitingForEnd = tutorialID.invalid;

    private bool m_generalSpeakerAnimYesNo = false;
    
    private Vector3			m_rabbidDestPosition;
    private Vector3			m_rabbidStartPosition;
    /// <summary>
    /// Blend runs from 0 to 1 between the start and destination positions and is clamped at 1.
    /// </summary>
    private float			m_rabbidDestPosBlendCoef = 0.0f;
    /// <summary>
    /// Added to the blend per second, so a value of 1.0 covers any path length in one second.
    /// </summary>
    private float           m_rabbidDestPosBlendSpeed = 1.0f;
    private bool            m_rabbidDestPosSurgery = false;
    private bool            m_rabbidDestPosUnderSheet = false;
    /// <summary>
    /// While true, UpdateRabbidPosition leaves the NPC's position to other code.
    /// </summary>
    private bool            m_introSkipSnap = true;

    /// <summary>
    /// Restarts the move from wherever the NPC is now, so a new destination set mid-move does not
    /// jump; nothing happens without a controller.
    /// </summary>
    private void SetRabbidDestination(Vector3 _dest, float _speed_m_s)
    {
        if (m_npcController == null)
            return;
        m_rabbidDestPosBlendCoef = 0.0f;
        m_rabbidStartPosition = m_npcController.transform.position;
        m_rabbidDestPosition = _dest;
        m_rabbidDestPosBlendSpeed = _speed_m_s;
        m_introSkipSnap = false;
    }

    /// <summary>
    /// Marks the surgery spot as the target so the on-POI animator flag turns on when the move
    /// completes.
    /// </summary>
    private void	SetRabbidDestinationSurgery()
    {
        SetRabbidDestination(m_surgeryPos, 1.0f);
        m_rabbidDestPosSurgery = true;
        m_rabbidDestPosUnderSheet = false;
    }

    /// <summary>
    /// Marks the crawl spot as the target so the sleep-position animator flag turns on when the
    /// move completes.
    /// </summary>
    private void	SetRabbidDestinationUnderSheet()
    {
        SetRabbidDestination(m_crawlPosition, 1.0f);
        m_rabbidDestPosSurgery = false;
        m_rabbidDestPosUnderSheet = true;
    }

    private void	UpdateRabbidPosition()
    {
        if (m_npcController == null)
            return;

        if (m_introSkipSnap) // do nothing during Intro cinematic
            return;
        
        // With speed 1.0 at 50 frames per second, the blend grows by 0.02 each frame and reaches 1
        // after 50 frames, one second.
        m_rabbidDestPosBlendCoef = Mathf.Min(1.0f, m_rabbidDestPosBlendCoef + m_rabbidDestPosBlendSpeed * Time.deltaTime);
        Vector3 pos = Vector3.Lerp(m_rabbidStartPosition, m_rabbidDestPosition, m_rabbidDestPosBlendCoef);
        m_npcController.transform.position = pos;

        // Each flag is true only when the move has fully arrived at its own destination; both are
        // false during a move.
        m_npcController.m_animator.SetBool(m_npcController.m_animConfig.PARAM_SurgeryRabbidIsOnPOI, m_rabbidDestPosSurgery && m_rabbidDestPosBlendCoef >= 1.0f);
        m_npcController.m_animator.SetBool(m_npcController.m_animConfig.PARAM_SurgeryRabbidIsOnSleepPos, m_rabbidDestPosUnderSheet && m_rabbidDestPosBlendCoef >= 1.0f);
    }

    /// <summary>
    /// Every call resets the state timer and reruns the entry actions for the new state, even when
    /// the state is unchanged.
    /// </summary>
    public void SetState(POI_Surgery_State _state)
    {
        m_oldState = m_state;
        m_state = _state;
        m_stateTimer = 0;
        
        switch(_state)
        {
            case POI_Surgery_State.CheckEnding:
                ResetSequenceFlags();
                // Clears the hit-while-sleeping flag that OnHitEvent may have set, so a new cycle
                // starts awake.
                m_npcController.m_animator.SetBool(m_npcController.m_animConfig.PARAM_SurgeryRabbidHitSleeping, false);
                Surgery.Instance.startScoreUI();
                break;
            case POI_Surgery_State.Search:
                m_npcController.m_animator.SetBool(m_npcController.m_animConfig.PARAM_SurgerySearch, true);
                break;
            case POI_Surgery_State.ShowItem:
                m_npcController.m_animator.SetBool(m_npcController.m_animConfig.PARAM_SurgeryShow, true);
                break;
            case POI_Surgery_State.WaitAnswer:
                m_npcController.m_animator.SetBool(m_npcController.m_animConfig.PARAM_SurgeryAsk, true);
                break;
            case POI_Surgery_State.PutInside:
                // The animator Yes flag and the blackboard Yes value are both raised;
                // MRK_Surgery_Stop later reads the blackboard value as the answer.
                m_npcController.m_animator.SetBool(m_npcController.m_animConfig.PARAM_Yes, true);
                m_npcController.m_blackboard.SetValue("Yes", true);
                break;
            case POI_Surgery_State.Swallow:
                m_npcController.m_animator.SetBool(m_npcController.m_animConfig.PARAM_No, true);
                m_npcController.m_blackboard.SetValue("No", true);
                break;
            // Sheet shaking stops on entry. The first entry starts the dance one frame later; a
            // later entry ends in Finished at once through a nested SetState, leaving m_oldState
            // as Dance.
            case POI_Surgery_State.Dance:
                Surgery.Instance.SetSurgicalSheetShaking(m_surgicalSheetLayer, false);
                if (!m_danceAnimPlayed)
                {
                    StartCoroutine(PlayDanceAnim());
                }
                else
                {
                    SetState(POI_Surgery_State.Finished);
                }
                break;
            case POI_Surgery_State.Finished:
                // Stops moving to the point, drops the look target and latches mb_finished for
                // IsComplete; the linked despawn point, if any, is switched on.
                mb_moveToPOI = false;
                ResetLookAtTarget();
                mb_finished = true;
                if (m_Despawn_POI != null)
                    m_Despawn_POI.mb_enabled = true;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Fires StartDance one frame after Dance is entered, after WinSequence has already set the
    /// dance index and win parameters.
    /// </summary>
    private IEnumerator PlayDanceAnim()
    {
        yield return null;
        m_npcController.m_animator.SetTrigger(m_npcController.m_animConfig.PARAM_StartDance);
    }

    /// <summary>
    /// Per-frame step of the state machine; returns at once without a controller. The state timer
    /// grows after the switch, so a state entered this frame starts with this frame's delta.
    /// </summary>
    private void UpdateState()
    {
        if (m_npcController == null)
        {
            return;
        }
        
        bool hasItem = m_npcController.m_animator.GetBool(m_npcController.m_animConfig.PARAM_SurgeryHasItem);
        Transform targetObject = m_npcController.m_blackboard.GetValue<Transform>("TargetObject");
        GameObject carriedObject = m_npcController.m_blackboard.GetValue<GameObject>("CarriedObject");
        
        switch (m_state)
        {
            case POI_Surgery_State.None:
                break;
            
            case POI_Surgery_State.CheckEnding:
                // After a one-second pause: a won game starts the win sequence; an NPC still
                // carrying an item shows it again; otherwise it searches for a new one.
                if (m_stateTimer >= 1)
                {
                    if (Surgery.Instance.m_win)
                    {
                        OnMiniGameWin();
                    }
                    else if (carriedObject != null)
                    {
                        SetState(POI_Surgery_State.ShowItem);
                    }
                    else
                    {
                        SetState(POI_Surgery_State.Search);
                    }
                }
                break;
            
            case POI_Surgery_State.Search:
                // Search time only accrues while items are enabled and surgery is allowed; paused
                // time is kept, and ResetSequenceFlags zeroes it on the next CheckEnding.
                if (CanSpawnItem() && Surgery.Instance.m_isPlayerSurgeryAllowed)
                {
                    m_SearchingDuration += Time.deltaTime;
                    if (m_SearchingDuration >= Surgery.Instance.m_SearchingDuration)
                    {
                        // Surgery assigns an item from this NPC's sheet, and the counter decides
                        // whether the first-item tutorial runs.
                        Surgery.Instance.SelectItem(m_npcController, m_surgicalSheetLayer);
                        m_itemCpt++;

                        // Tutorial hints run only while the remote tool is still locked in the
                        // save data.
                        if (!SaveData.IsToolUnlocked(InventoryTools.ToolRemote))
                        {
                            StartCoroutine(TutoLeftRight());
                            TutoYesNo();
                        }

                        SetState(POI_Surgery_State.ShowItem);
                    }
                }
                break;
            
            case POI_Surgery_State.ShowItem:
                // The show timer starts only after the MRK_Surgery_IsShowingItem marker, so the
                // question comes m_showDurationBeforeAsking seconds after the item is visible.
                if (m_IsShowingItem)
                {
                    m_ShowingDuration += Time.deltaTime;
                    if (m_ShowingDuration >= Surgery.Instance.m_showDurationBeforeAsking)
                    {
                        SetState(POI_Surgery_State.WaitAnswer);
                    }
                }

                break;
            
            case POI_Surgery_State.WaitAnswer:
                break;
            
            case POI_Surgery_State.PutInside:
                break;
            
            case POI_Surgery_State.Swallow:
                break;
            
            case POI_Surgery_State.Dance:
                // The dance timer starts at the MRK_IsDancing marker. When m_endingAnimDuration
                // has passed, StopDance fires only if the game is still won, the flags are cleared
                // and the state becomes Finished.
                if (m_isDancing)
                {
                    m_isDancingTimer += Time.deltaTime;
                    if (m_isDancingTimer >= Surgery.Instance.m_endingAnimDuration)
                    {
                        m_danceAnimPlayed = true;
                        if (Surgery.Instance.m_win)
                        {
                            m_npcController.m_animator.SetTrigger(m_npcController.m_animConfig.PARAM_StopDance);
                        }
                        ResetSequenceFlags();
                        SetState(POI_Surgery_State.Finished);
                    }
                }
                break;
        }

        m_stateTimer += Time.deltaTime;
    }
    
    /// <summary>
    /// Acts only when the NPC holds an item marked stolen on its blackboard and the player's hand
    /// sent a take event. The NPC then drops the item, clears its target, plays the steal animation
    /// from its first frame and frees the item's slot in Surgery.
    /// </summary>
    private void OnGrabEvent(GameplayEvent _evt)
    {
        bool hasItem = m_npcController.m_animator.GetBool(m_npcController.m_animConfig.PARAM_SurgeryHasItem);
        Transform targetObject = m_npcController.m_blackboard.GetValue<Transform>("TargetObject");
        GameObject carriedObject = m_npcController.m_blackboard.GetValue<GameObject>("CarriedObject");
        
        bool carriedObjectStolen = m_npcController.m_blackboard.GetValue<bool>("CarriedObjectStolen");
        GrabEvent evt = (GrabEvent) _evt;
        if (hasItem && (evt.m_take && carriedObjectStolen && (evt.m_sender == GVRHalfHand.Instance.gameObject)))
        {
            m_npcController.RemoveCarriedObject();
            m_npcController.m_blackboard.SetValue("TargetObject", null);
            m_npcController.m_animator.Play(Surgery.Instance.RBD_Anim_ChameleonStealObj, 0, 0.0f);
            
            int index = m_npcController.m_blackboard.GetValue<int>("ItemIndex");
            Surgery.Instance.freeItem(index);
        }
    }
    
    /// <summary>
    /// Under the sheet, the NPC stays put while surgery is allowed and flees otherwise; outside the
    /// sheet it always flees. The answer flags are cleared in every case.
    /// </summary>
    private void OnFleeEvent(GameplayEvent _evt)
    {
        ResetAnswerFlags();
        
        AnimatorStateInfo stateInfo = m_npcController.m_animator.GetCurrentAnimatorStateInfo(0);
        int currentFrame = (int) (stateInfo.normalizedTime * stateInfo.length * 30);
        
        bool isUnderSheet = m_npcController.m_blackboard.GetValue<bool>("SurgeryIsUnderSheet"); 
        if (isUnderSheet)
        {
            // if Player is allowed, Rabbid cannot run away
            if (Surgery.Instance.m_isPlayerSurgeryAllowed)
            {
                return;
            }
            else
            {
                m_npcController.Flee();
                return;
            }
        }
        
        m_npcController.Flee();
    }
    
    /// <summary>
    /// Under the sheet with surgery not allowed, the NPC drops its item and plays the
    /// hit-while-sleeping animation. Under the sheet with surgery allowed, only the answer is
    /// reset. Outside the sheet, a pending target is grabbed and the hit animation depends on
    /// whether an item is carried. SurgeryAsk is raised again at the end in every case, after
    /// ResetAnswerFlags cleared it.
    /// </summary>
    private void OnHitEvent(GameplayEvent _evt)
    {
        ResetAnswerFlags();
        
        AnimatorStateInfo stateInfo = m_npcController.m_animator.GetCurrentAnimatorStateInfo(0);
        int currentFrame = (int) (stateInfo.normalizedTime * stateInfo.length * 30);
        
        bool isUnderSheet = m_npcController.m_blackboard.GetValue<bool>("SurgeryIsUnderSheet");
        if (isUnderSheet)
        {
            // Player saved a Rabbid
            if (!Surgery.Instance.m_isPlayerSurgeryAllowed)
            {
                // Rabbid has been hit while sleeping => Goes outside
                UngrabItem();
                m_npcController.m_animator.Play(Surgery.Instance.RBD_Anim_Hit_Sleeping, 0, 0.0f);
                m_npcController.m_animator.SetBool(m_npcController.m_animConfig.PARAM_SurgeryRabbidHitSleeping, true);
            }
        }
        else
        {
            Transform targetObject = m_npcController.m_blackboard.GetValue<Transform>("TargetObject");
            if (targetObject != null)
            {
                m_npcController.GrabStart();
            }
            
            GameObject carriedObject = m_npcController.m_blackboard.GetValue<GameObject>("CarriedObject");
            if (carriedObject)
            {
                m_npcController.m_animator.Play(Surgery.Instance.RBD_Anim_Hit_ShowingItem, 0, 0.0f);
            }
            else
            {
                m_npcController.m_animator.Play(Surgery.Instance.RBD_Anim_Hit_Default, 0, 0.0f);
            }
        }

        m_npcController.m_animator.SetBool(m_npcController.m_animConfig.PARAM_SurgeryAsk, true);
    }
    
    /// <summary>
    /// Markers are ignored until SetCanShowItems has run; each marker hash selects one branch
    /// below.
    /// </summary>
    private void OnAnimEvent(GameplayEvent _evt)
    {
        AnimatorStateInfo stateInfo = m_npcController.m_animator.GetCurrentAnimatorStateInfo(0);
        int currentFrame = (int) (stateInfo.normalizedTime * stateInfo.length * 30);
        
        bool hasItem = m_npcController.m_animator.GetBool(m_npcController.m_animConfig.PARAM_SurgeryHasItem);
        
        if (CanSpawnItem())
        {
            AnimEvent animEvent = (AnimEvent) _evt;
            if (animEvent.m_eventHash == m_npcController.m_animConfig.MRK_IsDancing)
            {
                m_isDancing = true;
            }
            else if (animEvent.m_eventHash == m_npcController.m_animConfig.MRK_Surgery_UnderSheet_Start)
            {
                // The under-sheet blackboard flag decides how hit, flee and giant events behave,
                // and the sheet shakes while it is set.
                m_npcController.m_blackboard.SetValue("SurgeryIsUnderSheet", true);
                Surgery.Instance.SetSurgicalSheetShaking(m_surgicalSheetLayer, true);
            }
            else if (animEvent.m_eventHash == m_npcController.m_animConfig.MRK_Surgery_UnderSheet_Stop)
            {
                m_npcController.m_blackboard.SetValue("SurgeryIsUnderSheet", false);
                Surgery.Instance.SetSurgicalSheetShaking(m_surgicalSheetLayer, false);
            }
            else if (animEvent.m_eventHash == m_npcController.m_animConfig.MRK_Crawl_Start)
            {
                // Crawl markers start a one-second move between the surgery spot and the crawl
                // spot.
                SetRabbidDestinationUnderSheet();
            }
            else if (animEvent.m_eventHash == m_npcController.m_animConfig.MRK_Crawl_Backward_Start)
            {
                SetRabbidDestinationSurgery();
            }
            else if (animEvent.m_eventHash == m_npcController.m_animConfig.MRK_Crawl_Backward_Stop)
            {
                // Finishes the deactivation deferred by OnGiantEventBroadcast, but only once the
                // NPC is back out and holds no item.
                if (m_playerGiantExitSheet && !hasItem)
                {
                    TryDeactivate();
                }
            }
            else if (animEvent.m_eventHash == m_npcController.m_animConfig.MRK_Surgery_IsShowingItem)
            {
                m_IsShowingItem = true;
            }
            else if (animEvent.m_eventHash == m_npcController.m_animConfig.MRK_Surgery_IsWaitingAnswer)
            {
                // One of the six conditions ComputeIsListeningToPlayer needs before voice answers
                // are accepted.
                m_npcController.m_blackboard.SetValue("IsWaitingAnswer", true);
            }
            else if (animEvent.m_eventHash == m_npcController.m_animConfig.MRK_Surgery_TakeObjOutside)
            {
                // The assigned target becomes the carried object here, which is what UpdateActive
                // and UpdateState then read as holding an item.
                m_npcController.GrabStart();
                GameObject carriedObject = m_npcController.m_blackboard.GetValue<GameObject>("CarriedObject");
                if (carriedObject)
                {
                    SFX_SurgeryProps _surgeryItem = carriedObject.GetComponent<SFX_SurgeryProps>();
                    if (_surgeryItem)
                        _surgeryItem.SFX_PlayOutside();
                }
            }
            else if (animEvent.m_eventHash == m_npcController.m_animConfig.MRK_Surgery_PutObjInside)
            {
                // Recorded so MRK_Surgery_Stop scores the answer; the item is returned to its slot
                // and hidden after its sound plays.
                m_hasPutInside = true;
                
                GameObject carriedObject = m_npcController.m_blackboard.GetValue<GameObject>("CarriedObject");
                if (carriedObject)
                {
                    SFX_SurgeryProps _surgeryItem = carriedObject.GetComponent<SFX_SurgeryProps>();
                    if (_surgeryItem)
                        _surgeryItem.SFX_PlayInside();
                    
                    UngrabItem();
                }
            }
            else if (animEvent.m_eventHash == m_npcController.m_animConfig.MRK_Surgery_SwallowObj)
            {
                m_hasSwallow = true;
                
                GameObject carriedObject = m_npcController.m_blackboard.GetValue<GameObject>("CarriedObject");
                if (carriedObject)
                {
                    UngrabItem();
                }
                // item killed by player, cancel callback and terminate animation/listening
                bool isGrabbedByPlayer = m_npcController.m_animator.GetBool(m_npcController.m_animConfig.PARAM_GiantPlayer);
                if (isGrabbedByPlayer)
                { 
                    m_hasSwallow = false;
                    TryDeactivate();
                }
            }
            else if (animEvent.m_eventHash == m_npcController.m_animConfig.MRK_Surgery_Stop)
            {
                // Blackboard Yes is true only after PutInside and false after Swallow, since
                // ResetAnswerFlags cleared it, so it tells Surgery which answer was acted out.
                if (m_hasSwallow || m_hasPutInside)
                {
                    bool answer = m_npcController.m_blackboard.GetValue<bool>("Yes");
                    Surgery.Instance.onAnswer(m_npcController, answer);
                }

                // Once the win sequence has started, the cycle does not restart; WinSequence moves
                // the state to Dance instead.
                if (!m_win)
                {
                    SetState(POI_Surgery_State.CheckEnding);
                }
            }
        }
    }
    
    /// <summary>
    /// Returns whatever this NPC holds or is about to take. A carried object has its particles
    /// paused, is detached, moved to its slot's start position (or the origin when the index is
    /// past the list), freed and hidden; a pending target gets the same treatment. ItemIndex
    /// becomes -1 and SurgeryHasItem is cleared.
    /// </summary>
    private void UngrabItem()
    {
        GameObject carriedObject = m_npcController.m_blackboard.GetValue<GameObject>("CarriedObject");
        if (carriedObject != null)
        {
            var particles = carriedObject.GetComponentsInChildren<ParticleSystem>();
            foreach (var particleSystem in particles)
            {
                particleSystem.Pause();
            }

            m_npcController.RemoveCarriedObject();
            int itemIndexUngrab = m_npcController.m_blackboard.GetValue<int>("ItemIndex");
            if (itemIndexUngrab < Surgery.Instance.m_itemsList.Count)
            {
                carriedObject.transform.position = Surgery.Instance.m_itemsList[itemIndexUngrab].m_initPos;
            }
            else
            {
                carriedObject.transform.position = Constant.Vector3.zero;
            }
            Surgery.Instance.freeItem(itemIndexUngrab);
            carriedObject.gameObject.SetActive(false);    
        }

		Transform targetObject = m_npcController.m_blackboard.GetValue<Transform>("TargetObject");
        if (targetObject != null)
        {
			m_npcController.m_blackboard.SetValue("TargetObject", (Transform)null);
            // Detaches the target so moving it to its start position is in world space.
            targetObject.parent = null;
            int index = m_npcController.m_blackboard.GetValue<int>("ItemIndex");
			if(index >=0 && index < Surgery.Instance.m_itemsList.Count)
			{
            targetObject.position = Surgery.Instance.m_itemsList[index].m_initPos;
			}
			else
			{
				    targetObject.position = Constant.Vector3.zero;
			}
            Surgery.Instance.freeItem(index);
			targetObject.gameObject.SetActive(false);
        }

		m_npcController.m_blackboard.SetValue("ItemIndex", -1);

        m_npcController.m_animator.SetBool(m_npcController.m_animConfig.PARAM_SurgeryHasItem, false);
    }

    private bool isMiniGameActive()
    {
        return Surgery.Instance.m_miniGameState == Surgery.MiniGameState.Playing;
    }

    private bool IsAnswered()
    {
        if (m_npcController != null)
        {
            bool answered = m_npcController.m_blackboard.GetValue<bool>("Answered");
            return answered;
        }
        return false;
    }
    
    private bool IsWaitingAnswer()
    {
        if (m_npcController != null)
        {
            bool waiting = m_npcController.m_blackboard.GetValue<bool>("IsWaitingAnswer");
            return waiting;
        }
        return false;
    }
    
    private bool IsLookedByPlayer()
    {
        if (m_npcController != null)
        {
            float isLookedTimer = m_npcController.m_blackboard.GetValue<float>("IsLookedTimer");
            float isNotLookedTimer = m_npcController.m_blackboard.GetValue<float>("IsNotLookedTimer");
            // Looked when watched longer than the hysteresis, or unwatched for less than it. With
            // 0.5: looked 0.7 gives true; looked 0.2 but unwatched 0.3 gives true; looked 0 and
            // unwatched 0.8 gives false.
            return (isLookedTimer > Surgery.Instance.m_askLookedHysteresis) || (isNotLookedTimer < Surgery.Instance.m_askLookedHysteresis);
        }
        return false;
    }
    
    /// <summary>
    /// True only while a question is open, the game is playing, items are enabled, surgery is
    /// allowed, no answer is recorded yet and the player is looking.
    /// </summary>
    private bool ComputeIsListeningToPlayer()
    {
        if (m_npcController != null)
        {
            return (IsWaitingAnswer() && isMiniGameActive() && CanSpawnItem()
            && Surgery.Instance.m_isPlayerSurgeryAllowed && !IsAnswered() && IsLookedByPlayer());
        }
        return false;
    }

    /// <summary>
    /// Reads the value UpdateActive wrote this frame, so voice callbacks between frames use the
    /// most recent computed result.
    /// </summary>
    private bool isListeningToPlayer()
    {
        if (m_npcController != null)
        {
            bool isListeningToPlayer = m_npcController.m_blackboard.GetValue<bool>("IsListeningToPlayer");
            return isListeningToPlayer;
        }
        return false;
    }

    /// <summary>
    /// Voice answers are ignored unless this NPC is listening, so only the asked NPC acts on a yes
    /// or no.
    /// </summary>
    private void OnYesCB()
    {
        if (isListeningToPlayer())
        {
            OnAnsweredMe(true);
        }
    }
    
    private void OnNoCB()
    {
        if (isListeningToPlayer())
        {
            OnAnsweredMe(false);
        }
    }
    
    /// <summary>
    /// Answered is set first, so listening turns off on the next frame and a second word is
    /// ignored. Yes leads to PutInside, no to Swallow. A looping hint is ended and marked no longer
    /// needed when it was playing for that answer.
    /// </summary>
    private void OnAnsweredMe(bool _yes)
    {
        if (m_npcController != null)
        {
            m_npcController.m_blackboard.SetValue("Answered", true);
            m_generalSpeakerAnimYesNo = false;
            if (_yes)
            {
                SetState(POI_Surgery_State.PutInside);

                if (Surgery.Instance.m_tutoYesPlaying && Surgery.Instance.m_tutoYesNeeded)
                {
                	Surgery.Instance.m_tutoYesNeeded = false;
                	TutorialManager.Instance.ExitCurrentLoopingTuto(tutorialID.Tuto_Surgery_GEN_22_23_24);
                }
            }
            else
            {
                SetState(POI_Surgery_State.Swallow);

                if (Surgery.Instance.m_tutoNoPlaying && Surgery.Instance.m_tutoNoNeeded)
                {
                	Surgery.Instance.m_tutoNoNeeded = false;
                    TutorialManager.Instance.ExitCurrentLoopingTuto(tutorialID.Tuto_Surgery_GEN_20_21);
                }
            }
        }
    }
    
    /// <summary>
    /// m_win is set at once, before any wait. The routine waits for a controller both before and
    /// after Surgery's GetWinDesynchro delay, since one may be missing at either point, and then
    /// sets the dance index and win flag before entering Dance.
    /// </summary>
    private IEnumerator WinSequence()
    {
        m_win = true;
        while (m_npcController == null)
        {
            yield return null;
        }

        m_npcController.m_animator.SetBool(m_npcController.m_animConfig.PARAM_SurgerySearch, false);
          
        float delay = Surgery.Instance.GetWinDesynchro();

        yield return Yielders.Get(delay);

        while (m_npcController == null)
        {
            yield return null;
        }

        m_npcController.m_animator.SetInteger(m_npcController.m_animConfig.PARAM_DanceIndex, m_danceIndex);
        m_npcController.m_animator.SetBool(m_npcController.m_animConfig.PARAM_SurgeryWin, true);
        SetState(POI_Surgery_State.Dance);
        m_winCoroutine = null;
    }

    /// <summary>
    /// Called from CheckEnding; ignored before SetCanShowItems or while a win sequence is already
    /// running.
    /// </summary>
    public void OnMiniGameWin()
    {
        if (CanSpawnItem() && m_winCoroutine == null)
        {
            m_winCoroutine = StartCoroutine(WinSequence());
        }
    }

    /// <summary>
    /// Latches completion once Finished has been reached; this override never clears the flag.
    /// </summary>
    protected override bool    IsComplete()
    {
        if (!mb_complete)
        {
            mb_complete = mb_finished;
        }
        
        return base.IsComplete();
    }
    
    /// <summary>
    /// Order matters: listening and item flags are written to the blackboard and animator first,
    /// then the NPC is moved, then the state machine reads them.
    /// </summary>
    protected override void UpdateActive()
    {
        base.UpdateActive();

        if (m_npcController != null)
        {
            // Blackboard computations
            bool isListeningToPlayer = ComputeIsListeningToPlayer();
            m_npcController.m_blackboard.SetValue("IsListeningToPlayer", isListeningToPlayer);

            Transform targetObject = m_npcController.m_blackboard.GetValue<Transform>("TargetObject");
            GameObject carriedObject = m_npcController.m_blackboard.GetValue<GameObject>("CarriedObject");

            // A target not yet grabbed counts as holding an item, just like a carried object.
            bool hasItem = (targetObject != null) || (carriedObject != null);
            m_npcController.m_animator.SetBool(m_npcController.m_animConfig.PARAM_SurgeryHasItem, hasItem);
            
            // Cancels the pending left/right hint once the player has watched a shown item for
            // over a second.
            if (!m_cancelTutoLookLeftRight && m_IsShowingItem && m_npcController.m_blackboard.GetValue<float>("IsLookedTimer") > 1.0f)
            {
                m_cancelTutoLookLeftRight = true;
            }
        }

        UpdateRabbidPosition();
        UpdateState();
    }

    /// <summary>
    /// Only a switch to giant size matters. Under the sheet, deactivation waits for the crawl back;
    /// outside the sheet without an item, it happens now; an NPC holding an item outside the sheet
    /// stays active.
    /// </summary>
    private void OnGiantEventBroadcast(GameplayEvent _event)
	{
		GiantEvent	ge = (GiantEvent)_event;

		if (ge != null && ge.m_giantSize == GiantEvent.shrinkSize.giant)
		{
            bool hasItem = m_npcController.m_animator.GetBool(m_npcController.m_animConfig.PARAM_SurgeryHasItem);  

            bool isUnderSheet = m_npcController.m_blackboard.GetValue<bool>("SurgeryIsUnderSheet");
			if (isUnderSheet)
            {
               m_playerGiantExitSheet = true;
            }
			else if(!hasItem)
            {
                TryDeactivate(); 
            }
		}
	}

    public override bool TryDeactivate()
    {
        return base.TryDeactivate();
    }
}
