/*
 * Turns an animator state's timeline into gameplay events: an enter payload when the state starts,
 * payloads keyed to frames (time × 30) as playback passes them, and an exit payload when it ends.
 * OnStateEnter resets the frame bookkeeping, OnStateUpdate sends every keyed frame between the
 * last checked frame and the current one, and OnStateExit flushes frames left unsent at the end. A
 * controller-override event sets a flag that makes the next exit and enter send nothing. A static
 * per-object record of a swapped state lets re-entry resume without a fresh enter event.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnimEventSender : StateMachineBehaviour
{
	/// <summary>
	/// Frames per second used to turn state time into frame numbers; a 2 s state spans frames 0 to
	/// 60.
	/// </summary>
	public const int c_animFramerate = 30;

	[System.Serializable]
	public class KeyPair
	{
		public int m_frame;
		public EventValue m_eventValue;
	}

	public EventValue	m_onEnterEvents;
	public KeyPair[]	m_onFrameEvents;
	public EventValue	m_onExitEvents;
	
	private GameObject 				m_gameObject;
	private GameplayEventSystem		m_gameplayEventSystem;
	private bool					m_eventRegistered;
	
	/// <summary>
	/// Next frame still to be checked; each update moves it past the current frame, so a frame is
	/// sent once.
	/// </summary>
	private int						m_previousFrame;
	/// <summary>
	/// Whole loops already completed, subtracted from normalizedTime so a looping state counts
	/// frames from zero each cycle.
	/// </summary>
	private int 					m_playedCount;
	/// <summary>
	/// Set when only the last frame is still pending, so that OnStateExit sends it.
	/// </summary>
	private bool 					m_ForceCallIfExit;
	private int						m_endFrame;
	
	private FXLauncher				m_fxLauncher;
	/// <summary>
	/// Raised by OnControllerSwap; the following exit and enter then skip their events.
	/// </summary>
	private bool					m_skipStateChanges=false;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		m_gameplayEventSystem = animator.GetComponent<GameplayEventSystem>();
		m_gameObject = animator.gameObject;

		m_ForceCallIfExit = false;
		m_endFrame = (int)(stateInfo.length * c_animFramerate);
		m_playedCount = 0;

		// The listener is removed again in OnStateExit, so it only listens while the state runs.
		if(m_gameplayEventSystem)
		{
			m_gameplayEventSystem.RegisterListener <AnimControllerOverrideEvent>(OnControllerSwap);
			m_eventRegistered = true;
		}

		// After a controller swap the enter payload is not sent and m_previousFrame keeps its
		// value.
		if (m_skipStateChanges)
		{
			m_skipStateChanges = false;
		}
		else if (AnimControllerOverrideEvent.s_animControllerSwapped.ContainsKey(m_gameObject) && AnimControllerOverrideEvent.s_animControllerSwapped[m_gameObject] == stateInfo.fullPathHash)
		{
			// The state was already running before the swap: resume one frame past the current
			// position so the frame already sent is not repeated.
			m_previousFrame = (int)(stateInfo.normalizedTime * stateInfo.length * c_animFramerate) + 1;
		}
		else
		{
			SendEvent(m_onEnterEvents, stateInfo.fullPathHash);
			m_previousFrame = (int)(stateInfo.normalizedTime * stateInfo.length * c_animFramerate);
		}

		// The swap record is used up on the first entry after it, whichever branch ran.
		if (AnimControllerOverrideEvent.s_animControllerSwapped.ContainsKey(m_gameObject))
		{
			AnimControllerOverrideEvent.s_animControllerSwapped.Remove(m_gameObject);
		}
	}
	
    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// Nothing to track when no frame payloads are set.
		if(m_onFrameEvents.Length > 0)
		{
			int currentFrame;

			if (stateInfo.loop)
			{
				// Example: a 1 s loop at normalizedTime 2.5 after two full cycles gives (2.5 - 2)
				// × 1 × 30 = frame 15.
				currentFrame = (int)((stateInfo.normalizedTime - m_playedCount) * stateInfo.length * c_animFramerate);
			}
			else
			{
				currentFrame = (int)(stateInfo.normalizedTime * stateInfo.length * c_animFramerate);
			}

            // Happening that a transition from a PlayOnce aniation to a loop animation provide a normalizedTime 1 when the loop animation
            // just stared. This causes the restart of the loop animation with WwiseEvent frame 0.
            bool performEventSending = true;
            if (!stateInfo.loop && animator.IsInTransition(layerIndex) && stateInfo.normalizedTime > 1f)
            {
                performEventSending = false;
            }

            if (performEventSending)
            {
                // case of transition from PlayOnce to Loop -> this prevent sending again event last frame event that has been already send.
                if (stateInfo.loop && m_previousFrame > currentFrame && m_previousFrame > stateInfo.length * c_animFramerate)
                {
                    m_previousFrame = 0;
                }

                // Sends every frame from the first unchecked one up to the current one inclusive,
                // so frames skipped by a long update still fire; the modulo by frame count + 1
                // wraps loop overshoot, e.g. frame 31 of a 30-frame state becomes 0.
                for (int i = m_previousFrame; i <= currentFrame; i++)
                {
                    TrySendUpdateEvent(i % ((int) (stateInfo.length * c_animFramerate) + 1), stateInfo.fullPathHash);
                }
            }

            // Advanced even when sending was suppressed, so those frames are not sent later.
            m_previousFrame = currentFrame + 1;
            m_playedCount = (int) stateInfo.normalizedTime;

            // Example: a 2 s state has end frame 60; after frame 59 is checked, m_previousFrame
            // becomes 60 and the flag is set.
            m_ForceCallIfExit = m_previousFrame == m_endFrame;
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if(m_gameplayEventSystem)
		{
			m_gameplayEventSystem.UnregisterListener <AnimControllerOverrideEvent>(OnControllerSwap);
			m_eventRegistered = false;
		}
		
		// A controller swap leaves the state without flushing frames or sending the exit payload.
		if(m_skipStateChanges)
			return;
		
		if (m_onFrameEvents.Length > 0)
		{
			if (m_ForceCallIfExit)
			{
				TrySendUpdateEvent(m_endFrame, stateInfo.fullPathHash);
			}
			
			// Recomputed from the exiting state's length before it is compared with the pending
			// frame.
			m_endFrame = (int)(stateInfo.length * c_animFramerate);
			if (m_endFrame != m_previousFrame)
			{
                // Seconds of the state still unplayed; negative when the pending frame is past the
                // end, hence the clamp to 0.
                float timeTillStateTransitionEnd = ((float)m_endFrame - (float)m_previousFrame) / (float)c_animFramerate;
                timeTillStateTransitionEnd = Mathf.Max(timeTillStateTransitionEnd, 0);

                // If the last frame's delta time covers the remainder, every remaining frame is
                // sent: frames 58 to 60 of a 60-frame state are 0.067 s, inside a 0.1 s frame.
                // Otherwise only payloads flagged m_CallOnExit are sent.
                if (Time.deltaTime >= timeTillStateTransitionEnd)
                {
                    for (int i = m_previousFrame; i <= m_endFrame; i++)
                    {
                        TrySendUpdateEvent(i, stateInfo.fullPathHash);
                    }
                }
                else
                {
                    for (int i = m_previousFrame; i <= m_endFrame; i++)
                    {
                        int pairID = AnimEventSender.IndexOf(i, ref m_onFrameEvents);
                        if (pairID != -1 && m_onFrameEvents[pairID].m_eventValue.m_CallOnExit)
                        {
                            TrySendUpdateEvent(i, stateInfo.fullPathHash);
                        }
                    }
                }
            }
        }

        // The exit payload goes out last, after any flushed frame payloads.
        SendEvent(m_onExitEvents, stateInfo.fullPathHash);
    }

    /// <summary>
    /// Each of the four parts of a payload becomes its own event when set (non-zero ID or non-null
    /// effect), so one EventValue can raise up to four events; without an event system nothing is
    /// sent.
    /// </summary>
    private void SendEvent(EventValue _eventVal, int _stateInfoFullPath)
    {
        if (!m_gameplayEventSystem)
        {
            return;
        }

        if (_eventVal.m_eventHash != 0)
        {
            AnimEvent newEvent = new AnimEvent(m_gameObject, _eventVal.m_eventHash, _stateInfoFullPath);
            m_gameplayEventSystem.SendEvent(newEvent);
        }

        if (_eventVal.m_animEventHash != 0)
        {
            AnimEvent newEvent = new AnimEvent(m_gameObject, _eventVal.m_animEventHash, _stateInfoFullPath);
            m_gameplayEventSystem.SendEvent(newEvent);
        }

        if (_eventVal.m_wwiseEventID != 0)
        {
            WwiseEvent newEvent = new WwiseEvent(m_gameObject, _eventVal.m_wwiseEventID, _eventVal.m_wwiseEventOverrideID, _eventVal.m_wwisePosIndex);
            m_gameplayEventSystem.SendEvent(newEvent);
        }

        if (_eventVal.m_fx != null)
        {
            FXEvent newEvent = new FXEvent(m_gameObject, _eventVal.m_fx, _eventVal.m_disableFX, _eventVal.m_instantDisableFX, _eventVal.m_fxParented, _eventVal.m_fxPosIndex);
            m_gameplayEventSystem.SendEvent(newEvent);
        }
    }

    /// <summary>
    /// Sends the payload keyed to the frame, or nothing if no pair has that frame.
    /// </summary>
    private void TrySendUpdateEvent(int _frame, int _stateInfoPath)
    {
        int pairID = AnimEventSender.IndexOf(_frame, ref m_onFrameEvents);
        if (pairID != -1)
        {
            SendEvent(m_onFrameEvents[pairID].m_eventValue, _stateInfoPath);
        }
    }

    /// <summary>
    /// Linear search returning the index of the first pair with the frame, or -1 for a null array
    /// or no match.
    /// </summary>
    public static int IndexOf(int frame, ref KeyPair[] pairs)
    {
        if (pairs == null)
        {
            return -1;
        }

        for(int i = 0; i < pairs.Length; i++)
        {
            if(pairs[i].m_frame == frame)
            {
                return i;
            }
        }

        return -1;
    }


    /// <summary>
    /// Handler for the controller-override event, registered only while the state is active.
    /// </summary>
    void OnControllerSwap(GameplayEvent _event)
	{
		m_skipStateChanges = true;
	}
}
