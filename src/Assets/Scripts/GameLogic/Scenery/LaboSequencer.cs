using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LaboSequencer : MonoBehaviour
{
    public GameObject m_rabbid;

    public float m_defuseTime = 300;

    public GPE_Switch m_switchPower;
    public Animation m_switchPowerBox;
    public GameObject m_switchToOffice;
    public POI_Grab_Tool m_suckerPOI;
    public TextMesh[] m_codeTextMesh; //order = slavery -> rupture
    public MeshRenderer m_codeBackground;

    public GameObject m_fakePEZ; // la cinématique du début

    float m_curDefuseTimer;

    private static Color m_redTextColor = new Color(0.99215686f,0f,0f,1f);
    private static Color m_greenTextColor = new Color(0f,1f,0.11764706f,1f);

    private static Color m_redScreenColor = new Color(0.3137255f,0f,0f,1f);
    private static Color m_greenScreenColor = new Color(0f,0.18431373f,0f,1f);

    // Séquenceur
    private delegate void Updatecoroutine();
    List<Updatecoroutine> m_Sequences;
    laboSequence m_currentSequenceID;

    private bool m_yesforMission = false;
    private bool m_waitForInventoryOpen = false;
    private bool m_reminderSwitchForPower = false;
    private bool m_tutoGrabKeyDone = false;

    public static bool s_levelsLocked = false;
    public static bool s_masterPlanRevealed = false;

    Coroutine m_getThePlungerCoroutine;
	Coroutine m_yesCoroutine;
    tutorialID m_tutoForNo;

    Levels m_codeToDecrypt = Levels.Count;

    // decrypt code animation
    public Animation m_codeRitualAnimComponent;
    public AnimationClip m_codeRitualAppear;
    public Material m_plungerTargetHitMaterial;
    public GPE_Switch m_codeRitualButton;

    public Animation m_duckRitualAnimComponent;
    public AnimationClip m_duckRitualAppear;

    // remove power
    public Material m_offlineChairMaterial;
    private Material m_previousChairMaterial;
    public MeshRenderer m_offlineChairRenderer;
    MeshRenderer m_chairRenderer;
    private bool m_powerOn = true;

    // Door to CaveKey
    public GameObject m_caveDoor;
    public GameObject m_caveKey;
    public GPE_Switch m_caveSwitch;
    public GameObject m_elevator;

    public NPC_PointOfInterest m_goToCaveAppearPOI;

    #region video
		[Header("Video Setup")]
	    // video player
        public GameObject     m_videoPlayer;
        public Renderer       m_screenVideo;

	    public string m_lab01_firstTime_videoUrl;
	    public string m_lab01_firstTime_audioTrack;
	    [HideInInspector]
	    public uint m_lab01_firstTime_wwiseEventID = 0;
	   
	    public string m_lab02_BackWithoutCode_videoUrl;
	    public string m_lab02_BackWithoutCode_audioTrack;
	    [HideInInspector]
	    public uint m_lab02_BackWithoutCode_wwiseEventID = 0;
	   
	    public string m_lab02_BackWithCode_videoUrl;
	    public string m_lab02_BackWithCode_audioTrack;
	    [HideInInspector]
	    public uint m_lab02_BackWithCode_wwiseEventID = 0;
	    
	    public string m_lab02_hubRabbid_videoUrl;
	    public string m_lab02_hubRabbid_audioTrack;
	    [HideInInspector]
	    public uint m_lab02_hubRabbid_wwiseEventID = 0;
	   
	    public string m_lab02_hubRabbidReminder_videoUrl;
	    public string m_lab02_hubRabbidReminder_audioTrack;
	    [HideInInspector]
	    public uint m_lab02_hubRabbidReminder_wwiseEventID = 0;
	    
	    public string m_lab02_plungerReminder_videoUrl;
	    public string m_lab02_plungerReminder_audioTrack;
	    [HideInInspector]
	    public uint m_lab02_plungerReminder_wwiseEventID = 0;
	   
	    public string m_lab02_codeReaderShot_videoUrl;
	    public string m_lab02_codeReaderShot_audioTrack;
	    [HideInInspector]
	    public uint m_lab02_codeReaderShot_wwiseEventID = 0;
	    
	    public string m_lab03_BackWithoutCode_videoUrl;
	    public string m_lab03_BackWithoutCode_audioTrack;
	    [HideInInspector]
	    public uint m_lab03_BackWithoutCode_wwiseEventID = 0;
	   
	    public string m_lab03_CodeDecrypted_videoUrl;
	    public string m_lab03_CodeDecrypted_audioTrack;
	    [HideInInspector]
	    public uint m_lab03_CodeDecrypted_wwiseEventID = 0;
	 
	    public string m_lab04_BackWithoutCode_videoUrl;
	    public string m_lab04_BackWithoutCode_audioTrack;
	    [HideInInspector]
	    public uint m_lab04_BackWithoutCode_wwiseEventID = 0;
	   
	    public string m_lab04_BackWithCode_videoUrl;
	    public string m_lab04_BackWithCode_audioTrack;
	    [HideInInspector]
	    public uint m_lab04_BackWithCode_wwiseEventID = 0;
	    
	    public string m_lab04_CodeDecoded_videoUrl;
	    public string m_lab04_CodeDecoded_audioTrack;
	    [HideInInspector]
	    public uint m_lab04_CodeDecoded_wwiseEventID = 0;
	    
	    public string m_lab04_CountDown_videoUrl;
	    public string m_lab04_CountDown_audioTrack;
	    [HideInInspector]
	    public uint m_lab04_CountDown_wwiseEventID = 0;
	    
	    public string m_lab04_SwitchReminder_videoUrl;
	    public string m_lab04_SwitchReminder_audioTrack;
	    [HideInInspector]
	    public uint m_lab04_SwitchReminder_wwiseEventID = 0;
	    
	    public string m_lab05_videoUrl;
	    public string m_lab05_audioTrack;
	    [HideInInspector]
	    public uint m_lab05_wwiseEventID = 0;
    // end of video
    #endregion
    void InitSequenceOrder()
    {
        // ChangeLaboSequence indexes this list by (int)laboSequence. The enum values must line up
        // with these positions, with decryptCode at index 8.
        m_Sequences = new List<Updatecoroutine>();
        m_Sequences.Add(EnterForTheFirstTime);
        m_Sequences.Add(GoForSurgery);
        m_Sequences.Add(GoToStadium);
        m_Sequences.Add(GoToMall);
        m_Sequences.Add(GoToCave);
        m_Sequences.Add(SaveTheWorld);
        m_Sequences.Add(WorldSaved);
        m_Sequences.Add(Finished);
        m_Sequences.Add(DecryptCode);
    }

    void CheckCodeDecryption()
    {
        // This takes the first level, in enum order, whose code is picked but not decrypted. If
        // there is none, m_codeToDecrypt stays at Levels.Count.
        for (int i = 0; i < (int)Levels.Count; ++i)
        {
            if (SaveData.IsCodePicked((Levels)i) && !SaveData.IsCodeDecrypted((Levels)i))
            {
                m_codeToDecrypt = (Levels)i;
                break;
            }
        }
    }

    // Use this for initialization
    void Start()
    {

        // m_labo isn't an index of level, so we force the current level to be labo here
        SaveData.SetLevelUnlocked(Levels.Lab);
        SaveData.SetNewMapUnlocked(false);

        InitSequenceOrder();

        CheckWorldSaved();

        CheckCodeDecryption();
            
        InitCodeText();

        TutorialManager.Instance.setScreenSource(m_screenVideo);

        // A picked but undecrypted code takes priority. The decrypt sequence is entered without
        // saving it, so the saved sequence stays as it was and DecryptCode can resume it
        // afterwards.
        if((int)m_codeToDecrypt < (int)Levels.Count)
        {
            ChangeLaboSequence(laboSequence.decryptCode,false);
        }
        else
        {
            ChangeLaboSequence(SaveData.GetLaboSequence());
        }

        EventManager.Instance.RegisterListener(typeof(GrabEvent), new UnityEngine.Events.UnityAction<GameplayEvent>(OnGrabEvent));

        // listen to the inventory
        GVRHalfHand.Instance.OnInventoryOpen += new System.Action(OnInventoryOpen);
	}

    void OnDestroy()
    {
        GVRHalfHand.Instance.OnInventoryOpen -= new System.Action(OnInventoryOpen);
    }

    // Update is called once per frame
    void Update()
    {
        if( m_curDefuseTimer > 0)
        {
            m_curDefuseTimer -= Time.deltaTime;
            m_codeTextMesh[1].text = AIUtils.GetTimeAsString(m_curDefuseTimer);
        }
    }


    void ChangeLaboSequence(laboSequence _lab, bool _saveSequence = true)
    {
        m_currentSequenceID = _lab;

        if (_saveSequence)
        {
            SaveData.SetLaboSequence(_lab);
        }

        // The sequence's entry method runs straight away; most of them start a coroutine on this
        // object.
        m_Sequences[(int)m_currentSequenceID]();
    }

    public void EnterForTheFirstTime()
    {
        StartCoroutine(UpdateEnterForTheFirstTime());
    }

    IEnumerator UpdateEnterForTheFirstTime()
    {
        //desactive le rabbid 
        m_rabbid.SetActive(false);

        yield return Yielders.Get(3.0f);

        yield return StartCoroutine(AIUtils.PlayVideo(m_lab01_firstTime_wwiseEventID, m_videoPlayer, m_lab01_firstTime_videoUrl));

        // if you go back to main menu, we don't want to play the rest of the tutorial
        if (loadingManager.Instance.m_setGoingToMainMenu)
        {
            yield break;
        }

        // Save played
        SaveData.SetCurLaboSequencePlayed();

        // go to surgery with tutorial
        ChangeLaboSequence(laboSequence.goToSurgery);
    }

    public void OnYesDetected()
    {
        m_yesforMission = true;
    }

    public void OnNoDetected()
    {
        if (m_tutoForNo != tutorialID.invalid)
        {
            TutorialManager.Instance.PlayTutorial(m_tutoForNo);
            m_tutoForNo = tutorialID.invalid;
        }
    }

    public void GoForSurgery()
    {
        StartCoroutine(UpdateGoForSurgery());
    }

    IEnumerator PlayYesReminder()
    {
        // "Are you ready et nous on commence?"
        //"Tu veux qu'on aille terminer le boulot ?”
        yield return StartCoroutine(AIUtils.PlayTutorial(tutorialID.Tuto_Lab01_GEN_14));
        TutorialManager.Instance.PlayGeneralAskYesNo(true);

        m_yesCoroutine = null;

    }

    IEnumerator UpdateWaitForYes(tutorialID _tutoNo)
    {

        YesNoRecognizer.Instance.mb_tutoWaitAnswer = true;
		TutorialManager.Instance.PlayGeneralAskYesNo(true);

        YesNoRecognizer.Instance.OnYes += new System.Action(OnYesDetected);

        m_tutoForNo = _tutoNo;
        YesNoRecognizer.Instance.OnNo += new System.Action(OnNoDetected);

        // The first reminder comes after 8 seconds without a yes, then one every 15 seconds. A
        // running reminder is stopped as soon as yes is heard.
        float reminder = 8.0f;
        while(!m_yesforMission)
        {
            if (reminder > 0.0f)
            {
                reminder -= Time.deltaTime;
                if (reminder <= 0.0f)
                {
                    m_yesCoroutine = StartCoroutine(PlayYesReminder());

                    reminder = 15.0f;
                }
            }

            yield return false;
        }

        if (m_yesCoroutine != null)
            StopCoroutine(m_yesCoroutine);

        YesNoRecognizer.Instance.mb_tutoWaitAnswer = false;
        // A new delegate for the same method and instance equals the one added, so these lines
        // remove the handlers added above.
        YesNoRecognizer.Instance.OnYes -= new System.Action(OnYesDetected);
        YesNoRecognizer.Instance.OnNo -= new System.Action(OnNoDetected);
		TutorialManager.Instance.PlayGeneralAskYesNo(false);
	}

    IEnumerator UpdateGoForSurgery()
    {
        // desactive le rabbid 
        m_rabbid.SetActive(false);

        //if it's the first time already connected to the hub
        if (SaveData.GetCurLaboSequencePlayed() == false)
        {
            yield return StartCoroutine(UpdateWaitForYes(tutorialID.Tuto_Lab01_GEN_15));
            
            // va dans cette salle de bloc operation, la premiere
            yield return StartCoroutine(AIUtils.PlayTutorial(tutorialID.Tuto_Lab01_GEN_16));

            yield return Yielders.Get(1.0f);

            //Choisis l'une des salles disponibles et termine la mission. L'interrupteur va rouvrir d'ici 2min!
            yield return StartCoroutine(AIUtils.PlayTutorial(tutorialID.Tuto_Lab01_SYN_186));
        }
        // if the level not finished, then check if user has saved the world, then retry the mission
        else if(SaveData.IsCodePicked(Levels.Surgery) == false)
        {
            // "Ok les gars, il reste encore fort à faire.."
            yield return StartCoroutine(AIUtils.PlayVideo(m_lab02_BackWithoutCode_wwiseEventID, m_videoPlayer, m_lab02_BackWithoutCode_videoUrl));

            yield return StartCoroutine(UpdateWaitForYes(tutorialID.Tuto_Lab01_GEN_15));
            
        }

        // This is reached after either branch. It is also reached when the surgery code is already
        // picked, in which case no message plays first.
        SaveData.SetCurLaboSequencePlayed();
        SaveData.SetLevelUnlocked(Levels.Surgery);
        loadingManager.Instance.LoadScene("Surgery");
    }

    public void GetThePlunger()
    {
        StartCoroutine(UpdateGetThePlunger());
    }

    IEnumerator UpdateGetThePlunger()
    {
        // activate poi on the plunger
        if (SaveData.IsToolUnlocked(InventoryTools.ToolSuckerGun) == false)
        {
            m_rabbid.SetActive(false);
            m_suckerPOI.mb_enabled = true;
        }

        yield return Yielders.Get(2.0f);

        // "Salut la legion d'Hypno, voilà un petit message pour nous guider vers la sortie"
        yield return StartCoroutine(AIUtils.PlayVideo(m_lab02_BackWithCode_wwiseEventID, m_videoPlayer, m_lab02_BackWithCode_videoUrl));

        // Rabbid home arrive
        m_rabbid.SetActive(true);
        yield return Yielders.Get(0.2f);

        // "Au fait, Gamehaert a laissé un petit cadeau là où on boit le café-caca. Pour trouver le prochain code, il vous faudra ce truc assez costaud, qu’il a fabriqué durant la guerre"
        yield return StartCoroutine(AIUtils.PlayVideo(m_lab02_hubRabbid_wwiseEventID, m_videoPlayer, m_lab02_hubRabbid_videoUrl));

        NodeCanvas.Framework.Blackboard rabbidBlackboard = m_rabbid.GetComponent<NodeCanvas.Framework.Blackboard>();

        // This reminder counts down only while both the "Connected" and "Coucou" blackboard values
        // are false. It fires once, because it is not reset after playing.
        float reminder = 8.0f;
        while (SaveData.IsToolUnlocked(InventoryTools.ToolSuckerGun) == false)
        {
            if (rabbidBlackboard.GetValue<bool>("Connected") == false && rabbidBlackboard.GetValue<bool>("Coucou") == false)
            {
                if (reminder > 0.0f)
                {
                    reminder -= Time.deltaTime;
                    if (reminder <= 0.0f)
                    {
                        // "Va à la salle caféteria de l'hôpital chercher le derrick thermopropulsif et on pourra filer d'ici"
                        yield return StartCoroutine(AIUtils.PlayVideo(m_lab02_hubRabbidReminder_wwiseEventID, m_videoPlayer, m_lab02_hubRabbidReminder_videoUrl));
                    }
                }
            }
            yield return false;
        }


        yield return Yielders.Get(1.0f);

        //"Super Hypno Man est arrivé ! Attention, nos amis Rabbids pourraient nous entendre, utilise le chat team pour communiquer avec nous."
        yield return StartCoroutine(AIUtils.PlayTutorial(tutorialID.Tuto_Lab02_SYN_82));
        
        // UpdateDecryptCode waits for this to be null before its reminders and before its Surgery
        // video.
        m_getThePlungerCoroutine = null;
    }
	

    public void GoToStadium()
    {
        StartCoroutine(UpdateGoToStadium());
    }

    IEnumerator UpdateGoToStadium()
    {
        m_waitForInventoryOpen = true;
        GVRHalfHand.Instance.ShowInventorytuto(true);

        if (SaveData.GetCurLaboSequencePlayed() == false)
        {

            yield return Yielders.Get(1.0f);

            // "Le stade est au sud-ouest du hub central, presque à l’opposé de l’entrée du bloc opératoire"
            StartCoroutine(AIUtils.PlayTutorial(tutorialID.Tuto_Lab02_SYN_107));

        }
        else if (InventoryInteractiveItem.m_previousLevel == Levels.Stadium)
        {
            // "Allez Spécialos, il nous reste encore fort à faire! "
            yield return StartCoroutine(AIUtils.PlayVideo(m_lab03_BackWithoutCode_wwiseEventID, m_videoPlayer, m_lab03_BackWithoutCode_videoUrl));
        }

        SaveData.SetCurLaboSequencePlayed();

        // The 179 and 180 tutorials alternate every 8 seconds, while the inventory is closed and
        // no audio plays. The timer keeps running while the inventory is open, so a tutorial can
        // play as soon as it closes.
        float tutoDeltatime = 0;
        bool bFirstTuto = true;

        // This loop ends only when a level load is requested from the inventory.
        while (true)
        {
            // cancel tutos if inventory open
            if (InventoryManager.Instance.isActive() == true)
            {
                TutorialManager.Instance.cancelTutorial(tutorialID.Tuto_Lab02_SYN_107);
                TutorialManager.Instance.cancelTutorial(tutorialID.Tuto_Lab02_SYN_180);
                if (GVRHalfHand.Instance.m_modeIsItemSelection == false)
                {
                    TutorialManager.Instance.cancelTutorial(tutorialID.Tuto_Lab02_SYN_88);
                }
            }

            // if a hovered POI is valid, we play the tuto and leave the loop
            if (InventoryInteractiveItem.m_loadRequested == true)
            {
                yield break;
            }

            tutoDeltatime += Time.deltaTime;
        
            // if no audio playing and inventory is not active, we play the tutorial
            if (tutoDeltatime > 8.0f && InventoryManager.Instance.isActive() == false && InventoryInteractiveItem.m_loadRequested == false && !AIUtils.IsAudioPlaying())
            {
                if (bFirstTuto == true)
                {
                    // "Pour accéder au stade sur le swich connecté. - utiliser le chat team pour communiquer avec Hypnoman."
                    yield return StartCoroutine(AIUtils.PlayTutorial(tutorialID.Tuto_Lab02_GEN_179));
                }
                else
                {
                    // "Et maintenant clique sur l'ordinateur pour faire monter le stade. Tu peux aussi toujours - utiliser le chat team pour communiquer avec Hypnoman."
                    yield return StartCoroutine(AIUtils.PlayTutorial(tutorialID.Tuto_Lab02_SYN_180));
                }
                bFirstTuto = !bFirstTuto;
                tutoDeltatime = 0;
            }

            yield return false;
        }     
    }

    public void GoToMall()
    {
        StartCoroutine(UpdateGoToMall());
    }

    IEnumerator UpdateGoToMall()
    {
        if (SaveData.GetCurLaboSequencePlayed() == false)
        {
			m_fakePEZ.SetActive(true);
			AkSoundEngine.PostEvent("Play_UI_Chair_Pez_Arrival", GVRHalfHand.Instance.getArmchair().gameObject);
		    yield return Yielders.Get(2.85f);
		    m_fakePEZ.SetActive(false);
            SaveData.SetPezUnlocked();
			
			yield return Yielders.Get(2.0f);
			
			//"Bon travail Spécialos ! Un message pour vous grâce au PEZ arrive - tape sur le pad."
			yield return StartCoroutine(AIUtils.PlayTutorial(tutorialID.Tuto_Lab03_SYN_98));
            if(InventoryManager.Instance.isActive() == false)
            {
                yield return Yielders.Get(2.0f);

                // "Tu peux toujours réafficher l'inventaire"
                yield return StartCoroutine(AIUtils.PlayTutorial(tutorialID.Tuto_Lab03_GEN_99));
            }
            SaveData.SetCurLaboSequencePlayed();
            SaveData.SetLevelUnlocked(Levels.Mall);
            GVRHalfHand.Instance.inventoryChange();
        }
        // if inventory unlocked and not yet picked, wait for the player to go back to stadium
        else if(InventoryInteractiveItem.m_previousLevel == Levels.Mall)
        {
            // "Bravo Spécialos, vous avez progressez à une vitesse incroyable ! Il nous reste encore fort à faire..."
            yield return StartCoroutine(AIUtils.PlayVideo(m_lab04_BackWithoutCode_wwiseEventID, m_videoPlayer, m_lab04_BackWithoutCode_videoUrl));
        }

        // A reminder plays every 20 seconds while the inventory is closed. The loop ends only when
        // a level load is requested.
        float tutoReminder = 0;
        while (true)
        {
            // if a hovered POI is valid, we play the tuto and leave the loop
            if (InventoryInteractiveItem.m_loadRequested == true)
            {
                yield break;
            }

            tutoReminder += Time.deltaTime;

            // if inventory is not active, we play the tutorial
            if (tutoReminder > 20.0f && InventoryManager.Instance.isActive() == false && InventoryInteractiveItem.m_loadRequested == false)
            {
                // "Allez voir le centre de recherche!"
                yield return StartCoroutine(AIUtils.PlayTutorial(tutorialID.Tuto_Lab03_GEN_190));
                tutoReminder = 0;
            }

            yield return false;
        }
    }

    // on the master plan it's the cave
    public void GoToCave()
    {
        m_codeRitualAnimComponent.gameObject.SetActive(false);
        m_duckRitualAnimComponent.gameObject.SetActive(true);

        // remove power
        if (m_powerOn == true && SaveData.IsPowerRestored() == false)
        {
            // The guard keeps this from running twice, which would add OnPowerOn to the switch a
            // second time.
            TurnPowerOff();
        }

        StartCoroutine(UpdateGoToCave());
    }

    IEnumerator UpdateGoToCave()
    {

        if (SaveData.GetCurLaboSequencePlayed() == false)
        {
            // This waits for audio still playing so the countdown video does not start over it.
            while (AIUtils.IsAudioPlaying())
            {
                yield return null;
            }

            yield return StartCoroutine(AIUtils.PlayVideo(m_lab04_CountDown_wwiseEventID, m_videoPlayer, m_lab04_CountDown_videoUrl));
        }

        s_masterPlanRevealed = true;

        // The countdown starts at m_defuseTime seconds (300 by default), and Update ticks it down.
        // Text slot 1 shows it in red while slots 0 and 2 are hidden.
        m_curDefuseTimer = m_defuseTime;
        m_codeTextMesh[1].text = AIUtils.GetTimeAsString(m_curDefuseTimer);

        m_codeTextMesh[1].color = m_redTextColor;

        // slavery and premise
        m_codeTextMesh[0].gameObject.SetActive(false);
        m_codeTextMesh[2].gameObject.SetActive(false);

        // change the color of the background back to uncleaned state
        Material[] codeMats = m_codeBackground.materials;
        int matIt = 0;
        while (matIt < codeMats.Length)
        {
            codeMats[matIt].color = m_redScreenColor;

            matIt++;
        }
        // Renderer.materials returns a copy, so colours are set on the array and then assigned
        // back.
        m_codeBackground.materials = codeMats;

        //lock levels (on saving progession)
        SaveData.SetLevelLocked(Levels.Surgery);
        // Levels are locked both in the save and in s_levelsLocked; WorldSaved undoes both.
        SaveData.SetLevelLocked(Levels.Stadium);
        SaveData.SetLevelLocked(Levels.Mall);

        // lock levels (on defuse time)
        s_levelsLocked = true;


        // activate the elevator
        m_elevator.SetActive(true);

        // version non obligatoire, pas de redite
        if (SaveData.GetCurLaboSequencePlayed() == false)
        {
            // "Il faut rétablir l’alimentation du module avant de lancer les travaux."
            yield return StartCoroutine(AIUtils.PlayTutorial(tutorialID.Tuto_Lab04_GEN_100));
            
            // spawn a rabbid to go and turn on
            m_rabbid.SetActive(true);
            m_goToCaveAppearPOI.gameObject.SetActive(true);
            m_rabbid.GetComponent<NPC_Controller>().m_blackboard.SetValue("PointOfInterest", m_goToCaveAppearPOI.transform);
            
            // The reminder counts only while no audio plays and the rabbid has no TargetSwitch.
            // After 60 seconds the switch reminder video plays once. After that, tutorial 165
            // plays every 60 seconds until power is restored.
            float reminder = 60.0f;
            
            NPC_Controller rabbidController = m_rabbid.GetComponent<NPC_Controller>();

            while (SaveData.IsPowerRestored() == false)
            {
                if (reminder > 0.0f && AIUtils.IsAudioPlaying() == false)
                {
                    if(rabbidController.m_blackboard.GetValue<Transform>("TargetSwitch") == null)
                    {
                        reminder -= Time.deltaTime;
                        if (reminder <= 0.0f)
                        {
                            // "Je n'ai pas osé aller voir, mais visiblement il y a eu des changements depuis que Synaptic a quitté le labo."
                            // variant : "Allez vite remettre le courant dans le labo, il faut stopper Gamehaert!"
                            if (m_reminderSwitchForPower == false)
                            {
                                m_reminderSwitchForPower = true;

                                StartCoroutine(AIUtils.PlayVideo(m_lab04_SwitchReminder_wwiseEventID, m_videoPlayer, m_lab04_SwitchReminder_videoUrl));

                                // next time, we play a tuto
                                reminder = 60.0f;
                            }
                            else
                            {
                                // reset reminder
                                reminder = 60.0f;

                                // "Actionne le disjoncteur rouge sur le mur pour rétablir l’alimentation. Ne tarde pas trop, on n'a pas le temps!"
                                StartCoroutine(AIUtils.PlayTutorial(tutorialID.Tuto_Lab04_GEN_165));
                            }
                        }
                    }
                }

                yield return false;
            }

            yield return Yielders.Get(3.0f);

            while (AIUtils.IsAudioPlaying())
            {
                yield return null;
            }
            
            // if switch for opening cave is not on yet, play the tuto
            if (!m_caveSwitch.m_on)
            {
                // "Et maintenant allez chercher la cohesive."
                // ... un objet doit encore être grabé!
                yield return StartCoroutine(AIUtils.PlayTutorial(tutorialID.Tuto_Lab04_SYN_221));
            }
        }


        // anim
       
        m_duckRitualAnimComponent.clip = m_duckRitualAppear;
        m_duckRitualAnimComponent.Play();
		AkSoundEngine.PostEvent("Play_Sfx_Column_Duck_Up",m_caveSwitch.gameObject);
        
        // tuto is now no more needed
        SaveData.SetCurLaboSequencePlayed();

        // There are at most three reminders: 101, 167 and 218. The first comes after 20 seconds,
        // then one every 60 seconds. They stop for good once the cave key has been grabbed
        // (m_tutoGrabKeyDone).
        float reminder2 = 20.0f;
        int nbReminder = 0;

        // wait for user to grab the key and circuit breaker
        while (m_caveSwitch.m_on == false)
        {
            if (reminder2 > 0.0f && m_tutoGrabKeyDone == false)
            {
                reminder2 -= Time.deltaTime;

                if (reminder2 <= 0.0f && nbReminder < 3)
                {
                    if(nbReminder == 0)
                    {
                        StartCoroutine(AIUtils.PlayTutorial(tutorialID.Tuto_Lab04_GEN_101));
                    }
                    else if(nbReminder == 1)
                    {
                        StartCoroutine(AIUtils.PlayTutorial(tutorialID.Tuto_Lab04_GEN_167));
                    }
                    else
                    {
                        StartCoroutine(AIUtils.PlayTutorial(tutorialID.Tuto_Lab04_GEN_218));
                    }

                    nbReminder++;
                    reminder2 = 60.0f;
                }
            }

            yield return null;
        }
		
        AkSoundEngine.PostEvent("Play_Sfx_Door_Elevator_Open",m_caveSwitch.m_targetAnimComponent.gameObject);
        // This is set before the sequence changes, so SaveTheWorld, which runs right after, leaves
        // the elevator and cave door as they are.
        s_justOpenedCave = true;
		
		AkSoundEngine.PostEvent("Play_Sfx_Column_Duck_Down",m_caveSwitch.gameObject);
		
        // then we show the world of hypno man!
        ChangeLaboSequence(laboSequence.saveTheWorld);
    }

    /// <summary>
    /// This is an instance field, so it is false on each scene load. SaveTheWorld then opens the
    /// cave straight away.
    /// </summary>
    bool s_justOpenedCave = false;

    public void SaveTheWorld()
    {

        // A saved world moves on to worldIsSaved. Otherwise the cave is opened here only when
        // UpdateGoToCave did not just open it.
        if (SaveData.IsWorldSaved() == true)
        {
            ChangeLaboSequence(laboSequence.worldIsSaved);
        }
        else if(s_justOpenedCave == false)
        {
            // activate the elevator
            m_elevator.SetActive(true);

            // remove the closed cave door
            m_caveKey.SetActive(false);
            m_caveDoor.SetActive(false);
        }
    }

    public void WorldSaved()
    {
        // unlock levels (on save progession)
        SaveData.SetLevelUnlocked(Levels.Surgery);
        SaveData.SetLevelUnlocked(Levels.Stadium);
        SaveData.SetLevelUnlocked(Levels.Mall);
        SaveData.SetNewMapUnlocked(false);

        // unlock levels (on defuse time)
        s_levelsLocked = false;
        
        StartCoroutine(UpdateWorldSaved());
    }

    IEnumerator UpdateWorldSaved()
    {
        //re-unlock all levels
        while (SaveData.IsWorldSaved() == false)
        {
            // WorldSaved has already unlocked the levels; this waits until the save reports the
            // world as saved before the closing messages.
            yield return false;
        }

        if (SaveData.GetCurLaboSequencePlayed() == false)
        {
            yield return Yielders.Get(1.0f);

            SaveData.SetCurLaboSequencePlayed();

            // "Message pour Hypno-Man. Pour épargnez aux Lapins l’affreuse Modification Lotoesque, il te suffit de remettre ce code sur la machine."
            yield return StartCoroutine(AIUtils.PlayVideo(m_lab05_wwiseEventID, m_videoPlayer, m_lab05_videoUrl));
            yield return Yielders.Get(1.0f);

            // "Je récupère ce code, je vais pouvoir mettre en place le dernier système et on pourra enfin rentrer"
            yield return StartCoroutine(AIUtils.PlayTutorial(tutorialID.Tuto_Lab05_SYN_116));
            yield return Yielders.Get(3.0f);

            // "Oh, il y a aussi un petit cadeau pour toi, vas le chercher dans la salle de janus!"
            yield return StartCoroutine(AIUtils.PlayTutorial(tutorialID.Tuto_Lab05_SYN_229));
        }

        ChangeLaboSequence(laboSequence.finished);
    }

    public void Finished()
    {
        StartCoroutine(UpdateFinished());
    }

    IEnumerator UpdateFinished()
    {
        // The five-gift message plays when a gift was just picked. The 2-to-4 message is skipped
        // once while s_giftJustEnabled is set, and that flag is then cleared.
        int pickedGiftCount = SaveData.GetObtainedGiftsCount();

        // if 5 gifts tuto if first
        if (pickedGiftCount >= 5 && GPE_Gift.s_giftPicked == true)
        {
            // "Félicitation, tu as récupéré les 5 petits cadeaux de Jésus-Y-Croa"
            yield return StartCoroutine(AIUtils.PlayTutorial(tutorialID.Tuto_Lab05_SYN_118, 1.0f));
            GPE_Gift.s_giftPicked = false;
        }

        // if just enabled to avoid tuto playing after last gift on the map
        if (GPE_Gift.s_giftJustEnabled == true)
        {
            GPE_Gift.s_giftJustEnabled = false;
        }
        else if (pickedGiftCount > 1 && pickedGiftCount <= 4 && GPE_Gift.s_giftPicked == true)
        {
            GPE_Gift.s_giftPicked = false;

            // "Chouette, tu as récupéré un petit cadeaux de jésus-y-Croa. Il en reste 4/5 a retrouver!"
            yield return StartCoroutine(AIUtils.PlayTutorial(tutorialID.Tuto_Lab05_SYN_230, 1.0f));
        }

        // This is the last sequence, so the coroutine never ends.
        while (true)
        {
            yield return false;
        }
    }
    private void OnPowerOn()
    {
        // turn the chair back on
        m_powerOn = true;
        SaveData.SetPowerRestored(true);

		
        // put back material
        Material[] chairMats = m_offlineChairRenderer.materials;
        // This restores the material saved by TurnPowerOff into slot 0 of the offline chair and
        // slot 1 of the chair. m_chairRenderer is set only in TurnPowerOff, which is also the only
        // place this handler is added.
        chairMats[0] = m_previousChairMaterial;
        m_offlineChairRenderer.materials = chairMats;

        Material[] chairMats2 = m_chairRenderer.materials;
        chairMats2[1] = m_previousChairMaterial;
        m_chairRenderer.materials = chairMats2;

       
		// sfx
		AkSoundEngine.PostEvent("Play_UI_Chair_Power_On",Camera.main.gameObject);

        GVRHalfHand.Instance.EnableInventory(true);
        // The handler removes itself so a later toggle of the switch does not run it again.
        m_switchPower.OnToggleOn -= OnPowerOn;
    }

    private void DecryptCode()
    {
        if ((int)m_codeToDecrypt < (int)Levels.Count && SaveData.IsCodeDecrypted(m_codeToDecrypt) == false)
        {
            StartCoroutine(UpdateDecryptCode());
        }
        else
        {
            // Start enters decryptCode without saving it, so the sequence read here is the one to
            // resume.
            ChangeLaboSequence(SaveData.GetLaboSequence());
        }
    }

    IEnumerator UpdateDecryptCode()
    {
        // For Surgery, the plunger coroutine is started without waiting. Stadium and Mall play
        // their message before the column rises.
        switch (m_codeToDecrypt)
        {
            // "Pour lancer le décodage, il va falloir ton aide. Le pouvoir de ton Plunger va nous donner un coup de pouce."
            case Levels.Surgery:
                {
                    if (SaveData.IsToolUnlocked(InventoryTools.ToolSuckerGun) == false)
                    {
                        m_getThePlungerCoroutine = StartCoroutine(UpdateGetThePlunger());
                    }
                    break;
                }
            // "allez chercher le code dans le Stade !"
            case Levels.Stadium :
                {
                    yield return Yielders.Get(3.0f);
                    yield return StartCoroutine(AIUtils.PlayTutorial(tutorialID.Tuto_Lab03_GEN_154));
                    break;
                }
            case Levels.Mall:
                {
                    yield return Yielders.Get(1.0f);

                    // remove power
                    TurnPowerOff();

                    yield return Yielders.Get(2.0f);

                    while (AIUtils.IsAudioPlaying())
                    {
                        yield return null;
                    }

                    // "Allez chercher le code dans la Galerie (du bas, c’est plus sûr) !"
                    yield return StartCoroutine(AIUtils.PlayVideo(m_lab04_BackWithCode_wwiseEventID, m_videoPlayer, m_lab04_BackWithCode_videoUrl));

                    break;
                }
        }

        // anim
        m_codeRitualAnimComponent.clip = m_codeRitualAppear;
        m_codeRitualAnimComponent.Play();
		AkSoundEngine.PostEvent("Play_Sfx_Column_Up",m_codeRitualAnimComponent.gameObject);

        // deactivate ritual to avoid glitches
        m_codeRitualButton.enabled = false;
        
        while (m_codeRitualAnimComponent.isPlaying == true)
        {
            yield return null;
        }

        // activate it back
        m_codeRitualButton.enabled = true;

        // The first reminder comes after 10 seconds and plays once, since the timer is not reset.
        // It waits while UpdateGetThePlunger is still running. Mall gets a tutorial; every other
        // level gets the plunger video.
        float reminder = 10.0f;
        while (m_codeRitualButton.m_on == false)
        {
            // "La machine est prête, il te faut les matériaux pour l’alimenter, le Plunger et le Shoot’r Blood"
            if(m_getThePlungerCoroutine == null && reminder > 0.0f)
            {
                reminder -= Time.deltaTime;

                if (reminder <= 0.0f)
                {
                    switch (m_codeToDecrypt)
                    {
                        default:
                            {
                                StartCoroutine(AIUtils.PlayVideo(m_lab02_plungerReminder_wwiseEventID, m_videoPlayer, m_lab02_plungerReminder_videoUrl));
                                break;
                            }
                        case Levels.Mall:
                            {
                                StartCoroutine(AIUtils.PlayTutorial(tutorialID.Tuto_Lab04_GEN_216));
                                break;
                            }
                    }
                }
            }

            yield return null;
        }

		AkSoundEngine.PostEvent("Play_Sfx_Column_Down",m_codeRitualAnimComponent.gameObject);

        //change material
        if (m_codeRitualButton.m_renderer.materials.Length > 1)
        {
            Material[] matTab = m_codeRitualButton.m_renderer.materials;
            matTab[1] = m_plungerTargetHitMaterial;
            m_codeRitualButton.m_renderer.materials = matTab;
        }
        
        while(m_codeRitualAnimComponent.isPlaying == true)
        {
            yield return null;
        }
		
		// start sound
		AkSoundEngine.PostEvent("Play_Sfx_Decrypt_LP",m_codeTextMesh[0].gameObject);

        int nbCodeUnlocked = 0;

        for(int i = 0; i < (int)Levels.Count; i++)
        {
            if (SaveData.IsCodeDecrypted((Levels)i))
            {
                nbCodeUnlocked++;
            }
        }
		
        int tick = 0;
        float dt = 0.0f;
        while (true)
        {
            tick = tick + 1;

            dt += Time.deltaTime;

            if (dt > 4.0f)
            {
                break;
            }

            // Every fifth frame for about four seconds, the slot of the code being decrypted shows
            // a random digit. For example, with one code already decrypted, nbCodeUnlocked is 1
            // and slot 1 flickers.
            if (tick % 5 == 0)
            {
                InitCodeText(nbCodeUnlocked);
            }

            yield return null;
        }
		
		// stop sound
		AkSoundEngine.PostEvent("Play_Sfx_Decrypt_End",m_codeTextMesh[0].gameObject);

        // The code is marked decrypted just long enough for InitCodeText to show this slot green,
        // then reset. If the scene is left before the video below ends, CheckCodeDecryption on the
        // next Start finds the same code again. The code is set for good at the end of this
        // coroutine.
        SaveData.SetCodeDecrypted(m_codeToDecrypt);

        // refresh to set the last code to green
        InitCodeText();

        SaveData.ResetCodeDecrypted(m_codeToDecrypt);

        switch (m_codeToDecrypt)
        {
            // "Super les Spécialos!  Continuez comme ça."
        	case Levels.Surgery:
            {
                // The Surgery video waits for the UpdateGetThePlunger coroutine started above to
                // finish.
                while (m_getThePlungerCoroutine != null)
                {
                    //stay here while waiting

                    yield return false;
                }

                yield return StartCoroutine(AIUtils.PlayVideo(m_lab02_codeReaderShot_wwiseEventID, m_videoPlayer, m_lab02_codeReaderShot_videoUrl));

                ChangeLaboSequence(laboSequence.goToStadium);
                break;
            }
            // "Super les Spécialos!  Continuez comme ça."
        	case Levels.Stadium:
			{
				yield return StartCoroutine(AIUtils.PlayVideo(m_lab03_CodeDecrypted_wwiseEventID, m_videoPlayer, m_lab03_CodeDecrypted_videoUrl));

			    ChangeLaboSequence(laboSequence.goToMall);
                break;
            }
            case Levels.Mall:
            {
                //wait for end of last video on mall (so that it doesn't interrupt the next after the defusting)
                while (AIUtils.IsAudioPlaying())
                {
                    yield return null;
                }

                yield return StartCoroutine(AIUtils.PlayVideo(m_lab04_CodeDecoded_wwiseEventID, m_videoPlayer, m_lab04_CodeDecoded_videoUrl));

                ChangeLaboSequence(laboSequence.goToCave);

                break;
            }
        }

        SaveData.SetCodeDecrypted(m_codeToDecrypt);
        
    }

	// char order : left to right, delete char at 0 to go for left to right
    void InitCodeText(int _randomCharIndex = -1)
    {
        int nbCodeDecrypted = 0;

        for (int i = 0; i < (int)Levels.Count; ++i)
        {
            if (SaveData.IsCodeDecrypted((Levels)i))
            {
                        nbCodeDecrypted++;
            }
        }
        
        // activate text
        for (int i = 0; i < 3; ++i)
        {
            m_codeTextMesh[i].gameObject.SetActive(true);
        }

        // set color of the screen
        Material[] codeMats = m_codeBackground.materials;

        char[] decryptedChar = new char[3];

        // Slots fill left to right with the count of decrypted codes. With 2 decrypted, slots 0
        // and 1 are green and slot 2 shows '?'. Background materials run the other way, with
        // material 2 behind text slot 0. So m_codeBackground needs at least three materials and
        // m_codeTextMesh at least three meshes.
        decryptedChar[0] = (nbCodeDecrypted > 0) ? '1' : '?';
        codeMats[2].color = (nbCodeDecrypted > 0) ? m_greenScreenColor : m_redScreenColor;
        m_codeTextMesh[0].color = (nbCodeDecrypted > 0) ? m_greenTextColor : m_redTextColor;

        decryptedChar[1] = (nbCodeDecrypted > 1) ? '2' : '?';
        codeMats[1].color = (nbCodeDecrypted > 1) ? m_greenScreenColor : m_redScreenColor;
        m_codeTextMesh[1].color = (nbCodeDecrypted > 1) ? m_greenTextColor : m_redTextColor;

        decryptedChar[2] = (nbCodeDecrypted > 2) ? '3' : '?';
        codeMats[0].color = (nbCodeDecrypted > 2) ? m_greenScreenColor : m_redScreenColor;
        m_codeTextMesh[2].color = (nbCodeDecrypted > 2) ? m_greenTextColor : m_redTextColor;

        // set new color
        m_codeBackground.materials = codeMats;

        if (_randomCharIndex > -1 && _randomCharIndex < 3)
        {
            // Random.Range with int arguments excludes the upper bound, so this gives the
            // characters '0' to '9' (48 to 57).
            decryptedChar[_randomCharIndex] = (char)UnityEngine.Random.Range(48, 58);
        } 

        m_codeTextMesh[0].text = string.Format("{0}", decryptedChar[0]);
        m_codeTextMesh[1].text = string.Format("{0}", decryptedChar[1]);
        m_codeTextMesh[2].text = string.Format("{0}", decryptedChar[2]);

    }

    public void OnInventoryOpen()
    {
        // unlock level and play tutorial
        if (m_waitForInventoryOpen && !SaveData.IsLevelUnlocked(Levels.Stadium))
        {
            // The stadium is unlocked the first time the inventory opens during goToStadium;
            // clearing m_waitForInventoryOpen makes this happen only once.
            SaveData.SetLevelUnlocked(Levels.Stadium);
            GVRHalfHand.Instance.inventoryChange();

			// "Et maintenant clique sur ici pour faire monter le stade. - utiliser le chat team pour communiquer avec Hypnoman."
            StartCoroutine(AIUtils.PlayTutorial(tutorialID.Tuto_Lab02_SYN_88));
            m_waitForInventoryOpen = false;
        }
    }

    private void TurnPowerOff()
    {
        // turn off chair and remove center of galerie
        m_powerOn = false;
        SaveData.SetPowerRestored(false);
        GVRHalfHand.Instance.EnableInventory(false);

        m_switchPower.OnToggleOn += new System.Action(OnPowerOn);

        // rabbid disappear
        m_rabbid.SetActive(false);

		AkSoundEngine.PostEvent("Play_UI_Chair_Power_Off",Camera.main.gameObject);
        
        // This is saved before slot 0 is replaced; OnPowerOn puts it back into both renderers.
        m_previousChairMaterial = m_offlineChairRenderer.materials[0];
        // de-outline the offline chair
        Material[] chairMats = m_offlineChairRenderer.materials;
        chairMats[0] = m_offlineChairMaterial;
        m_offlineChairRenderer.materials = chairMats;

        // de-outline chair
        m_chairRenderer = GVRHalfHand.Instance.getChairRenderer();
        Material[] chairMats2 = m_chairRenderer.materials;
        chairMats2[1] = m_offlineChairMaterial;
        m_chairRenderer.materials = chairMats2;

        // activate power box switch
        m_switchPower.gameObject.SetActive(true);
        m_switchPowerBox.Play();
    }

    void CheckWorldSaved()
    {
        // if world is saved then open the cave
        if (SaveData.IsWorldSaved() == true)
        {
            m_caveKey.SetActive(false);
            m_caveDoor.SetActive(false);

            m_switchToOffice.SetActive(true);

            // activate the elevator
            m_elevator.SetActive(true);
        }
        else
        {
            // activate the elevator
            m_elevator.SetActive(false);
        }
    }

    void OnGrabEvent(GameplayEvent _event)
    {
        GrabEvent grabEvent = (GrabEvent)_event;
        // Only the player's own hand taking the cave key counts. The tutorial plays once and also
        // stops the grab-key reminders in UpdateGoToCave.
        if(grabEvent != null && grabEvent.m_grabbedObj == m_caveKey && grabEvent.m_sender == GVRHalfHand.Instance.gameObject && grabEvent.m_take)
        {

			if (!m_tutoGrabKeyDone) 
			{
				m_tutoGrabKeyDone = true;
			// - "Tu peux maintenant activer le circuit principal rapidement, sinon Gamehaert peut détruire le plan"
	   			StartCoroutine(AIUtils.PlayTutorial(tutorialID.Tuto_Lab04_GEN_108));
			}
        }
    }
}
