/*
 * Keeps a Rabbid connected to the player for a timed wait, during which it may leave for a plunger
 * point of interest, copy the player's yes/no answers and react to hits. OnExecute registers hit,
 * animation-marker and yes/no handlers, OnUpdate runs the countdown, and OnStop clears the
 * Connected and ShortConnection blackboard flags and removes the handlers. A short connection
 * waits m_shortWaitTimer once, with no extension and no look-at polling.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

[Category("Rabbid")]
public class BTAction_Connected : ActionTask
{
    private NPC_Controller m_controller;

    //Duration during which the Rabbids will stay held to the player
    public float m_waitTimer = 5f; 
    private float m_shortWaitTimer = 3f;
    private float m_curWaitTime;

    private bool m_shortConnection;

    //Chance to play the same action again if there is time left to wait
    [Range(0f,1f)]
    public float m_waitAgainChance = 0.7f;
    
    private bool m_alreadyWaited;
    
    private bool m_laughing;
    
    private bool m_hit;
    
    /// <summary>
    /// Counts hits toward a laugh; it also rises while laughing, so once a laugh ends the next hit
    /// can start another at once if the count already exceeds 2.
    /// </summary>
    private int m_hitCount;
    
    /// <summary>
    /// Polling interval for the look-at target; zero disables polling, which is how ResetWaitTime
    /// turns it off for short connections.
    /// </summary>
    private float m_lookAtUpdateTimer;
    private float m_lookAtResetTimer;

    protected override void OnExecute()
    {
        m_controller = blackboard.GetValue<NPC_Controller>("Controller");

        m_shortConnection = blackboard.GetValue<bool>("ShortConnection");

        // A normal connection while carrying hands the object over through BringObjectToPlayer and
        // succeeds without waiting.
        if(!m_shortConnection && blackboard.GetValue<GameObject>("CarriedObject") != null)
        {
            blackboard.GetValue<NPC_Controller>("Controller").BringObjectToPlayer();

            EndAction(true);
            return;
        }

        ResetWaitTime();

        m_controller.mb_immuneHit = true;

        m_controller.RegisterListener<HitEvent>(OnHitEvent);
        m_controller.RegisterListener<AnimEvent>(OnAnimEvent);

        YesNoRecognizer.Instance.OnYes += OnYes;
        YesNoRecognizer.Instance.OnNo += OnNo;
        m_hitCount = 0;//how many hit when rabbid laugh
        m_hit = false;
        m_laughing = false;
    }

    protected override void OnUpdate()
    {
        // The countdown pauses during the laugh and hit-reaction animations, as tracked by
        // OnAnimEvent.
        if (m_laughing || m_hit) return;

        if (m_curWaitTime > 0)
        {
            // A free Plunger-priority point within 100 units ends the connection successfully
            // after being reserved and stored as PointOfInterest.
            NPC_PointOfInterest targetPOI = AIUtils.GetRandomAvailablePOI(m_controller, m_controller.transform.position, NPC_PointOfInterest.Priority.Plunger, 100f);
            if(targetPOI)
            {
                blackboard.SetValue("PointOfInterest", targetPOI.transform);
                targetPOI.Reserve(m_controller);
                EndAction(true);
                return;
            }

            if(m_lookAtUpdateTimer > 0f)
            {
                m_lookAtUpdateTimer -= deltaTime;

                // Every 0.1 s it looks at the last plunger if there is one; otherwise it returns
                // to the camera once more than 2 s have passed since a plunger was last seen.
                if(m_lookAtUpdateTimer <= 0f)
                {
                    m_lookAtUpdateTimer = 0.1f;

                    if(SceneController.Instance.m_lastPlunger != null)
                    {
                        blackboard.SetValue("LookAtTarget", SceneController.Instance.m_lastPlunger.transform);
                        m_lookAtResetTimer = 0f;
                    }
                    else if(m_lookAtResetTimer > 2f)
                    {
                        blackboard.SetValue("LookAtTarget", Camera.main.transform);
                    }
                }
            }

            m_curWaitTime -= deltaTime;
            if(m_curWaitTime <= 0f)
            {
                // When the wait first runs out, a roll at or below m_waitAgainChance (e.g. 0.5
                // against 0.7) adds another m_waitTimer and plays the coucou; on a failed roll the
                // timer stays at or below zero and the else branch takes over next frame.
                if(!m_alreadyWaited && Random.Range(0f, 1f) <= m_waitAgainChance)
                {
                    m_alreadyWaited = true;
                    m_curWaitTime = m_waitTimer;
                    m_controller.PlayCoucou();
                }
            }
        }
        else
        {
            // While the coucou is still playing the wait restarts at m_waitTimer; once it is over
            // the action succeeds.
            if (m_controller.m_coucouRemainingTime > 0f)
            {
                m_curWaitTime = m_waitTimer;
            }
            else
            {
                EndAction(true); 
            }
        }

        m_lookAtResetTimer += Time.deltaTime;
    }

    protected override void OnStop()
    {
        if(m_shortConnection) blackboard.SetValue("LookAtTarget", null);
        blackboard.SetValue("Connected", false);
        blackboard.SetValue("ShortConnection", false);

        if(m_controller != null)
        {
            m_controller.mb_immuneHit = false;

            m_controller.UnregisterListener<HitEvent>(OnHitEvent);
            m_controller.UnregisterListener<AnimEvent>(OnAnimEvent);
            YesNoRecognizer.Instance.OnYes -= OnYes;
            YesNoRecognizer.Instance.OnNo -= OnNo;
        }
    }

    bool canMimicPlayer()
    {
        // Copying the player's answer is allowed only after the coucou has finished and while
        // nothing is carried.
        return m_controller.m_coucouRemainingTime <= 0f && blackboard.GetValue<GameObject>("CarriedObject") == null;
    }

    void ResetWaitTime()
    {
        // Short: m_shortWaitTimer, no extension, polling off. Normal: m_waitTimer, one possible
        // extension, polling every 0.1 s.
        m_curWaitTime = m_shortConnection ? m_shortWaitTimer : m_waitTimer;
        m_alreadyWaited = m_shortConnection ? true : false;
        m_lookAtUpdateTimer = m_shortConnection ? 0f : 0.1f;
        m_lookAtResetTimer = 0f;
    }

    void OnYes()
    {
        if(canMimicPlayer())
        {
            m_controller.m_animator.CrossFade(m_controller.m_animConfig.ANIM_Yes, 0.1f);
            // Each copied answer restarts the full wait, so repeated answers keep the Rabbid
            // connected.
            ResetWaitTime();
        }
    }

    void OnNo()
    {
        if(canMimicPlayer())
        {
            m_controller.m_animator.CrossFade(m_controller.m_animConfig.ANIM_No, 0.1f);
            ResetWaitTime();
        }
    }
    
    void OnHitEvent(GameplayEvent _event)
    {
        m_hitCount++;
        
        // The third hit since the last laugh (count above 2) starts a laugh and resets the count;
        // earlier hits play the hit reaction unless one is already running.
        if(!m_laughing && m_hitCount > 2)
        {
            m_hitCount = 0;
            m_controller.m_animator.CrossFade(m_controller.m_animConfig.ANIM_Laugh, 0.1f);
            m_laughing = true;
            m_hit = false;
        }
        else if(!m_laughing && !m_hit)
        {
            m_controller.m_animator.Play(m_controller.m_animConfig.ANIM_HitPlunger);
        }
    }
    
    void OnAnimEvent(GameplayEvent _event)
    {
        AnimEvent evt = (AnimEvent)_event;

        // Animation markers end the laugh state and bracket the hit reaction, which gates OnUpdate
        // and OnHitEvent.
        if (evt.m_eventHash == m_controller.m_animConfig.MRK_Laugh_Stop)
        {
            m_laughing = false;
        }
        else if (evt.m_eventHash == m_controller.m_animConfig.MRK_Hit_Start)
        {
            m_hit = true;
        }
        else if(evt.m_eventHash == m_controller.m_animConfig.MRK_Hit_Stop)
        {
            m_hit = false;
        }
    }
}
