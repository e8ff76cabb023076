/*
 * Drives a lab ending in which an NPC eats a bomb. If activation finds the NPC without the bomb,
 * it stops roaming, targets the bomb and completes. If the NPC carries the bomb, EatTheBomb turns
 * it to the camera, shows a tutorial and repeats clip 1 until the voice recogniser reports yes.
 * Animation markers then release and hide the bomb and scale it along a curve. The end marker
 * calls Victory, which saves progress, unlocks the lab level and loads m_sceneToLoadStr after 10
 * seconds. OnEnable sets the NPC's immunity, both listeners and the bomb beep sound.
 */
using UnityEngine;
using System.Collections;

public class POI_Labo_EatBomb : POI_AnimSequence
{
    public Transform            m_bombTransform;
    public NPC_Controller       m_npc;
    public TeleportWaypoint     m_expectedWaypoint;
    public POI_MoveToPos        m_moveToPlayer;
    public POI_MoveToPos        m_moveNearBomb;
    public NPC_PointOfInterest  m_laughPOI;
    public AnimationCurve       m_bombScale;

    [SerializeField]
    private string              m_sceneToLoadStr;

    private bool                m_yesToEatTheBomb;

    [SerializeField, HideInInspector] private int m_MRKeatHash;
    [SerializeField, HideInInspector] private int m_MRK_Start_ReducingBombHash;
    [HideInInspector, SerializeField] private int m_MRKeatEnd;

    private bool m_rabbidOnGround;
    
    private void OnEnable()
    {
        m_npc.mb_immuneCoucou = true;
        m_npc.RegisterListener<AnimEvent>(OnAnimEvent);
        EventManager.Instance.RegisterListener<GrabEvent>(OnGrabBroadcast);
        m_moveToPlayer.gameObject.SetActive(true);
        m_moveNearBomb.mb_enabled = false;
        AkSoundEngine.PostEvent("Play_Bomb_Beep_RabbidBridge", m_bombTransform.parent.gameObject);
    }

    private void OnGrabBroadcast(GameplayEvent _event)
    {
        GrabEvent grab = (GrabEvent)_event;
        if (grab.m_grabbedObj == m_bombTransform.gameObject && grab.m_take)
        {
            // After the first take of the bomb, its layer changes and this listener is removed, so
            // later grabs are ignored.
            m_bombTransform.gameObject.layer = (int)Constant.Layer.Default;   // Remote select
            EventManager.Instance.UnregisterListener<GrabEvent>(OnGrabBroadcast);
        }
    }

    protected override void OnActivate()
    {
        base.OnActivate();

        // When the player is not at the expected waypoint, the move-to-player point is moved here
        // and turned to face the camera.
        if (GVRHalfHand.Instance.m_curWaypoint != m_expectedWaypoint)
        {
            m_moveToPlayer.transform.position = transform.position;
            m_moveToPlayer.transform.LookAt(Camera.main.transform.position);
            
        }

        GameObject bomb = m_npcController.m_blackboard.GetValue<GameObject>("CarriedObject");
        // The eating sequence runs only when activation finds the bomb carried. Otherwise the NPC
        // is sent to fetch it and the POI completes at once.
        if (bomb == m_bombTransform.gameObject)
        {
            // Labo Victory 
            StartCoroutine(EatTheBomb());
        }
        else
        {
            m_npcController.m_blackboard.SetValue("Roaming", false);
            m_npcController.m_blackboard.SetValue("TargetObject", m_bombTransform);
            mb_complete = true;
        }
    }

    protected override void OnDeactivate()
    {
        base.OnDeactivate();          
    }

    protected override void UpdateActive()
    {
        base.UpdateActive();
    }

    protected override void Start()
    {
        base.Start();
        // Set after base.Start runs, so this value replaces whatever the base set.
        m_cancelByGiantMode = false;
    }

    private IEnumerator EatTheBomb()
    {
        m_npcController.StopMoving();
        m_npcController.TurnTowardsPos(Camera.main.transform.position);


        // The turn is issued again every 2 s until IsTurnedTowards reports that the NPC faces the
        // camera.
        float repeat = 2f;
        Vector3 targetDir;
        while(!AIUtils.IsTurnedTowards(m_npcController.m_navMeshAgent, Camera.main.transform.position, out targetDir, 1f))
        {
            repeat -= Time.deltaTime;
            if (repeat <= 0f)
            {
                repeat = 2f;
                m_npcController.TurnTowardsPos(Camera.main.transform.position);
            }
            // In a Unity coroutine, yielding false waits one frame, as null does.
            yield return false;
        }

        TutorialManager.Instance.PlayTutorial(tutorialID.Tuto_Cave_GEN_110);
        // This subscription lasts only for the prompt; it is removed once yes arrives.
        YesNoRecognizer.Instance.OnYes += OnYesCB;

        PlayAnim(1);
        float waitTimer = 0f;
        while (!m_yesToEatTheBomb)
        {
            yield return null;
            
            // If no yes comes within 9 s, clip 1 restarts and the timer resets, so the prompt
            // repeats indefinitely.
            waitTimer += Time.deltaTime;
            if (waitTimer > 9f)
            {
                waitTimer = 0f;
                PlayAnim(1, .25f);
            }
        }
        YesNoRecognizer.Instance.OnYes -= OnYesCB;
        // Clip 0 follows the yes, and its markers are handled in OnAnimEvent. The laugh POI is
        // switched on right after.
        PlayAnim(0, .08f);

        m_laughPOI.gameObject.SetActive(true);
    }

    private void OnYesCB()
    {
        m_yesToEatTheBomb = true;
    }

    private void OnAnimEvent(GameplayEvent _evt)
    {
        AnimEvent animEvent = (_evt as AnimEvent);
        if (animEvent.m_eventHash == m_MRKeatHash)
        {
            // The carried object is read first, then released from the NPC, and, if present,
            // hidden by DestroyObject rather than destroyed.
            GameObject bomb = m_npcController.m_blackboard.GetValue<GameObject>("CarriedObject");
            if (m_npcController)
            {
                m_npcController.RemoveCarriedObject(false);
            }

            if (bomb)
            {
                TutorialManager.Instance.PlayTutorial(tutorialID.Tuto_Cave_GEN_53);
                DestroyObject(bomb);
            }
        }
        else if(animEvent.m_eventHash == m_MRK_Start_ReducingBombHash)
        {
            StartCoroutine(ScaleBomb(8f));
        }
        else if(animEvent.m_eventHash == m_MRKeatEnd)
        {
            Victory();
        }
    }

    private IEnumerator ScaleBomb(float _duration)
    {
        // The curve is evaluated at elapsed seconds, so for the 8 s call its time axis runs from 0
        // to 8. The last scale set comes from the last frame before 8 s.
        for (float timer = 0f; timer < _duration; timer += Time.deltaTime)
        {
            m_bombTransform.localScale = Constant.Vector3.one * m_bombScale.Evaluate(timer);
            yield return null;
        }
    }

    private void Victory()
    {
        // Marks the POI complete and not repeatable, then starts the return scene load.
        m_npc.UnregisterListener<AnimEvent>(OnAnimEvent);
        mb_complete = true;
        mb_repeatable = false;
        StartCoroutine(BackToHub());
    }

    private IEnumerator BackToHub()
    {
        // Progress is saved and the level unlocked before the 10 s wait. The load follows with
        // CaveManager.m_backFromCave cleared.
        SaveData.SetWorldSaved();
        GPE_Gift.s_giftJustEnabled = true;
        SaveData.SetLevelUnlocked(Levels.Lab);

        yield return Yielders.Get(10f);
        CaveManager.m_backFromCave = false;
        loadingManager.Instance.LoadScene(m_sceneToLoadStr, true);
    }

    private void DestroyObject(GameObject _obj)
    {
        // Unparented first so it stops following its former parent. The object is only
        // deactivated, not destroyed.
        _obj.transform.parent = null;
        _obj.gameObject.SetActive(false);
    }
}
