/*
 * Drives a tracked controller hand. Each frame, Update reads the controller orientation into the
 * elbow pivot. It then lets a chest yaw trail the head, places the hand at an arm length taken
 * from config curves, and moves whatever is held. Finally it feeds RaycastManager's remote hit
 * into UpdateRaycast, which draws the line and pairs pointing enter and exit calls. VRInput press,
 * touch, release and swipe events, plus pause callbacks, turn into grab, use, throw and inventory
 * open or close. Changes of what is held run through DropItem and GrabItem, with the hand's own
 * gameObject standing in when nothing else is held. Shared state such as m_grabbedObject,
 * m_selectedObject, m_oldTool and the stashed pre-pause object ties these paths together.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VRStandardAssets.Utils;
using Localization;


/// <summary>
/// Component on the hand object. Its parent transform is the player rig, and held objects are
/// reparented to that rig.
/// </summary>
public class GVRHalfHand : GameplayEventSystem
{


    /// <summary>
    /// Assigned in OnEnable, so it points at the most recently enabled hand. It is not cleared on
    /// disable.
    /// </summary>
    public static GVRHalfHand Instance;
    public GameObject m_RemoteUI;
    /// <summary>
    /// Graphic lists and their counts are filled once in Start when m_RemoteUI is set, then faded
    /// together by ApplyRemoteUIAlpha.
    /// </summary>
    private List<Text> m_RemoteUITexts = null;
    private int m_RemoteUITextsCount;
    private List<Material> m_RemoteUIMaterials = null;
    private int m_RemoteUIMaterialsCount;
    /// <summary>
    /// Last requested visibility of the remote tutorial UI. GetDisplayTuto also uses it to pick the
    /// looser facing threshold once the UI is up.
    /// </summary>
    private bool m_tutoIsShown = false;
    /// <summary>
    /// Current fade value from 0 to 1. It starts at 0, so the remote UI is invisible after Start
    /// applies it.
    /// </summary>
    private float m_remoteUIAlpha;
    private int m_alphaHash;
    /// <summary>
    /// Handle of the running fade, kept so a new fade can stop the old one before starting.
    /// </summary>
    private Coroutine m_updateRemoteUIAlphaCoroutine = null;

    /// <summary>
    /// Pose and parent of the remote UI saved in Start, so ActiveUIParent can reattach it after it
    /// has been detached to the scene root.
    /// </summary>
    Vector3 m_RemoteUILocalPosition;
    Quaternion m_RemoteUILocalRotation;
    Transform m_RemoteUILocalParent;

    public GameObject m_InventoryTutoUI;

    public bool m_debug = false;
    public GameObject m_reticle;
    [HideInInspector]
    public ReticleDisplay m_reticleDisplay;
    [System.NonSerialized]
    public bool m_disableInput = false;
    public GameObject HalfHandPivot;
    public ControlConfig m_controlerConfig;


    public event System.Action OnInventoryOpen;
    public event System.Action OnInventoryClose;
    public event System.Action OnInventoryChange;

    [SerializeField]
    LayerMask m_LayerInventory;
    public enum elbowConfig { RightHanded, LeftHanded };
    public Shader shaderSelected;
    public bool m_inventoryEnable = false;
    public bool m_activeOffsetPlayerDependingOfHanded = false;

    public bool m_alwaysShowGreenRayon = false;
    public bool m_raycastToGrabPliersInSurgery = false;

    /// <summary>
    /// Object currently held. After Start it is either a real item or this gameObject, because
    /// GrabItem substitutes the hand for a null argument.
    /// </summary>
    [System.NonSerialized]
    public GameObject m_grabbedObject = null;
    /// <summary>
    /// usableItem of the held object, or of the pliers extension when the hand itself is held. Grab
    /// permission and line and reticle flags are read from it.
    /// </summary>
    public usableItem m_grabbedUsableItem = null;
    [System.NonSerialized]
    public GameObject m_startingItem = null;
    [System.NonSerialized]
    public bool m_emulatorActive = false;
    public GameObject m_ourRemoteObject;
    public GvrTouchPoint m_ddTouch;
    public GvrControllerVisual m_controllerObject;

    public GameObject m_pliersExtension = null;

    public GameObject m_initWaypoint;

    [HideInInspector]
    public TeleportWaypoint m_initTeleportWaypoint;

    /// <summary>
    /// Item held before pause or inventory swapped the hand to the remote. RegrabObject puts it
    /// back afterwards.
    /// </summary>
    GameObject m_grabbedObjectBeforePause = null;

    /// <summary>
    /// True when nothing was held at the moment pause or inventory opened. When false, closing
    /// restores the stashed item.
    /// </summary>
    bool m_handIsRemote = false;
    /// <summary>
    /// Child transform placed at the remote's tip. RaycastManager casts from it, and the line
    /// renderer starts at it.
    /// </summary>
    GameObject m_canonObject;
    Transform m_canonTransform;
    /// <summary>
    /// Baseline rig and pivot positions captured on the first leftRightHandedSet call. A zero
    /// vector means nothing has been captured yet.
    /// </summary>
    Vector3 m_elbowInitialPositon = Constant.Vector3.zero;
    Vector3 m_playerInitialPositon = Constant.Vector3.zero;
    [HideInInspector]
    [SerializeField]
    GiveEvent m_giveEvent = null;

    public GameObject m_armchairRef;
    private Armchair m_armchair = null;
    /// <summary>
    /// Whether the ray or the trigger is currently inside an armchair slot, and whether that slot
    /// accepts interaction. Both feed the reticle state after a throw.
    /// </summary>
    bool m_isInStanag = false;
    bool m_interactWithStanag = false;
    public ShrinkerSizeConfig m_surchargeGiant;

    Vector3 m_offsetToTransform;

    /// <summary>
    /// Euler angles of the pivot relative to the rig, written by updatePosition and read by
    /// UpdateGrabbedObject for the grab offset.
    /// </summary>
    Vector3 m_vecAngleArm = Constant.Vector3.zero;

    Vector3 m_armchairBackupPosition = Constant.Vector3.zero;
    public bool m_modeIsItemSelection = true;
    /// <summary>
    /// Elbow local position with the handedness offset applied, and the chest rotation that
    /// updateChest moves toward the head.
    /// </summary>
    Vector3 m_ElbowLocalPositionInitial = Constant.Vector3.zero;
    Quaternion m_chestTransform = Constant.Quaternion.identity;

    /// <summary>
    /// Duration of the ease-in from the grab point to the hand. m_curGrabTime counts down from it
    /// after each grab.
    /// </summary>
    public float m_grabTime = 0.1f;
    float m_curGrabTime = 0;

    /// <summary>
    /// Signed timer. It grows while the tutorial conditions hold and falls below zero while they
    /// fail, and crossing plus or minus 0.3 s shows or hides the remote UI.
    /// </summary>
    float m_timeLookRemote = 0;
    /// <summary>
    /// Tool picked in the inventory through ChangeTool. HandleInventoryClose applies it and then
    /// clears it.
    /// </summary>
    GameObject m_newTool = null;

    /// <summary>
    /// Collider that was pointed at within detection range on the last change. A new collider
    /// differing from it triggers the exit and enter calls.
    /// </summary>
    Collider m_lastCollider = null;
    /// <summary>
    /// Set when a shrink event lifted the rig by 0.44 units, so the next size event lowers it
    /// first.
    /// </summary>
    bool m_armchairPositionchanged = false;

    public TeleportWaypoint m_curWaypoint;
    [System.NonSerialized]
    public GiantEvent.shrinkSize m_playerShrinkSize = GiantEvent.shrinkSize.none;

    bool m_touchpadTouched = false;
    bool m_touchpadDown = false;
    float m_timeUsed = 0;

    public Transform m_chest;
    /// <summary>
    /// Smoothed velocity of the held object. It is used as the throw velocity and to suppress the
    /// tutorial while the hand moves.
    /// </summary>
    private Vector3 m_lastSpeed = Constant.Vector3.zero;
    private Vector3 m_lastPosition = Vector3.zero;
    /// <summary>
    /// Tool pose captured at grab and restored at drop. The two origin fields are the start point
    /// and relative rotation for the grab ease.
    /// </summary>
    private Vector3 m_toolOldPosition = Vector3.zero;
    private Vector3 m_objectOriginPos = Vector3.zero;
    private Quaternion m_objectOriginRot;
    private Quaternion m_toolOldOrientation;

    /// <summary>
    /// m_selectedObject is the highlighted world object under the ray. m_pointedObject is what the
    /// ray hits while the inventory is open.
    /// </summary>
    GameObject m_selectedObject = null;
    GameObject m_pointedObject = null;
    [System.NonSerialized]
    public GameObject m_oldTool = null;
    /// <summary>
    /// Original shaders of up to MaxShaderBackup renderers. There are separate arrays for the world
    /// highlight and the inventory pointer, so clearing one does not overwrite the other.
    /// </summary>
    Shader[] m_shaderBackup;
    Shader[] m_shaderBackupEye;
    static int MaxShaderBackup = 8;

    float m_RayLength = 10f;
    Quaternion m_handRotation = Quaternion.Euler(0f, 90f, 90f);
    /// <summary>
    /// Extra rotation applied to held items, taken in GrabItem from a GrabItem component or a child
    /// tagged Pivot.
    /// </summary>
    Quaternion m_grabRotation = Constant.Quaternion.identity;

    [SerializeField]
    private LineRenderer m_lineRenderer;

    /// <summary>
    /// Debug swipe trail kept as a ring of nbDebugPoint line vertices, with m_debugTouchIteration
    /// as the write index.
    /// </summary>
    static int nbDebugPoint = 10;
    LineRenderer m_debugTouchLineRenderer = null;
    int m_debugTouchIteration = 0;
    Vector2 m_debugTouchLastPosition = Constant.Vector2.zero;

    Text m_Text = null;
    Image m_fadeImage = null;

    VRInput m_Input;
    InventoryManager m_inventory = null;

    private Transform m_halfHandPivotTransform;
    private Transform m_myTransform;
    private Transform m_myParentTransform = null;
    float m_distanceItem = 0f;

    /// <summary>
    /// Layers recorded by SwitchLayers before it overrides them. ResetLayers reads m_toolLayer back
    /// for the held object.
    /// </summary>
    private int m_reticleLayer;
    private int m_selfLayer;
    private int m_toolLayer;

    void OnValidate()
    {
        // Runs in the editor, so Start and OnEnable can use the cached waypoint component without
        // looking it up.
        if (m_initWaypoint)
        {
            m_initTeleportWaypoint = m_initWaypoint.GetComponent<TeleportWaypoint>();
        }
    }

    // Use this for initialization
    void Start()
    {

        m_emulatorActive = false;
        // The player rig is the main camera's parent. It is snapped to the initial waypoint's full
        // transform before anything else reads its position.
        Transform playerTransform = Camera.main.transform.parent;
        if (m_initTeleportWaypoint)
        {
            playerTransform.position = m_initTeleportWaypoint.transform.position;
            playerTransform.rotation = m_initTeleportWaypoint.transform.rotation;
            playerTransform.localScale = m_initTeleportWaypoint.transform.localScale;
        }
        m_fadeImage = playerTransform.GetComponentInChildren<Image>();

        // Must run before the pivot pose is used, because its first call captures the rig and
        // pivot baseline positions.
        leftRightHandedSet();

        m_halfHandPivotTransform = HalfHandPivot.transform;
        m_halfHandPivotTransform.localRotation = GVRProxy.Orientation;
        m_myTransform = this.gameObject.transform;

        // The debug label is found by name and hidden unless m_debug is set.
        GameObject textGo = GameObject.Find("TextModeHold");
        if (textGo)
        {
            m_Text = textGo.GetComponent<Text>();
            m_Text.text = "connection Normal";
            if (!m_debug)
            {
                m_Text.gameObject.SetActive(false);
            }
        }
        if (m_debug)
        {
            // A line renderer with nbDebugPoint vertices that HandleSwipe fills with recent touch
            // positions.
            GameObject debugObj = new GameObject("debugRenderGO");
            m_debugTouchLineRenderer = debugObj.AddComponent<LineRenderer>();
            m_debugTouchLineRenderer.material = new Material(Shader.Find("Particles/Additive"));
            m_debugTouchLineRenderer.SetWidth(0.02f, 0.02f);
            m_debugTouchLineRenderer.SetVertexCount(nbDebugPoint);
        }

        m_myParentTransform = m_myTransform.parent;
        // The remote model is pushed forward by the tool offset, and the controller renderer and
        // remote UI parent take the same local position so all three line up.
        m_ourRemoteObject.transform.localPosition = new Vector3(0, 0, m_controlerConfig.m_toolOffset);
        m_controllerObject = GetComponent<GvrControllerVisual>();
        if (m_controllerObject)
        {
            m_controllerObject.controllerRenderer.transform.localPosition = m_ourRemoteObject.transform.localPosition;
        }
        if (m_RemoteUI)
        {
            m_RemoteUI.transform.parent.localPosition = m_ourRemoteObject.transform.localPosition;
        }

        // Sets m_grabbedObject before the next line reads its position. GrabItem never leaves it
        // null here.
        EquipDefaultMapItem();
        m_lastPosition = m_grabbedObject.transform.position;

        m_inventory = InventoryManager.Instance;

        // Builds the ray origin. It starts at the remote's position plus forward times the ray
        // start distance, then its local y is forced to -0.0328 and it takes the remote's
        // rotation.
        m_canonObject = new GameObject("RemoteCanon");
        m_canonTransform = m_canonObject.transform;
        m_canonTransform.parent = m_myTransform;
        m_canonTransform.position = m_ourRemoteObject.transform.position + m_ourRemoteObject.transform.forward * m_controlerConfig.m_grabLrayRenderStart;
        Vector3 pos = m_canonTransform.localPosition;
        pos.y = -0.0328f;
        m_canonTransform.localPosition = pos;
        m_canonTransform.rotation = m_ourRemoteObject.transform.rotation;
        RaycastManager.Instance.m_remoteTransform = m_canonTransform;

        // getChairRenderer or getArmchair may already have spawned the chair before Start.
        if (!m_armchair)
        {
            SpawnArmchair();
        }

        // Pliers stay hidden in the main menu and until the remote tool is unlocked.
        if (loadingManager.Instance.isMainMenu() || !SaveData.IsToolUnlocked(InventoryTools.ToolRemote))
        {
            if (m_pliersExtension)
                m_pliersExtension.SetActive(false);
        }

        // Play time continues from the saved value, grows in updateGrabbedItem and is written back
        // in OnDestroy.
        m_timeUsed = SaveData.GetToolPlaytime(InventoryTools.ToolRemote);

        if (m_RemoteUI)
        {
            // Activated before collection because GetComponentsInChildren skips inactive children
            // by default. ShowRemoteDebug(false) starts no fade here, since m_tutoIsShown is
            // already false.
            m_RemoteUI.SetActive(true);
            ShowRemoteDebug(false);
            m_RemoteUIMaterials = new List<Material>();
            var images = m_RemoteUI.GetComponentsInChildren<Image>();
            foreach (var t in images)
            {
                var mat = t.material;
                if (mat != null)
                    m_RemoteUIMaterials.Add(mat);
            }
            m_RemoteUIMaterialsCount = m_RemoteUIMaterials.Count;
            m_RemoteUITexts = new List<Text>();
            var texts = m_RemoteUI.GetComponentsInChildren<Text>();
            foreach (var t in texts)
            {
                m_RemoteUITexts.Add(t);
            }
            m_RemoteUITextsCount = m_RemoteUITexts.Count;
            m_alphaHash = Shader.PropertyToID("_Alpha");
            // Applies the initial alpha of 0 to every cached graphic, then saves the UI pose and
            // detaches it until a fade-in reattaches it.
            ApplyRemoteUIAlpha();

            m_RemoteUILocalPosition = m_RemoteUI.transform.localPosition;
            m_RemoteUILocalRotation = m_RemoteUI.transform.localRotation;
            m_RemoteUILocalParent = m_RemoteUI.transform.parent;
            ActiveUIParent(false);
        }
        m_shaderBackup = new Shader[MaxShaderBackup];
        m_shaderBackupEye = new Shader[MaxShaderBackup];

        EventManager.Instance.RegisterListener<GiantEvent>(OnGiantEventBroadcast);
        this.RegisterListener<GiveEvent>(OnGiveEvent);

        // If the game is already paused when the hand starts, the pause mechanism runs again so
        // the hand matches the pause state.
        if (PauseMenu.Instance.isPaused() && loadingManager.Instance.isPauseAllowed())
        {
            PauseMenu.Instance.PauseMechanism(true);
        }

    }

    private void EquipDefaultMapItem()
    {
        // Starts with line and reticle off. They are turned on below only for the bare hand in
        // scenes with tools, or for a chameleon starting item.
        LineRendererShow(false);
        if (m_startingItem)
        {
            m_startingItem.SetActive(true);
            GrabItem(m_startingItem);
            if (AIUtils.IsChameleon(m_startingItem))
            {
                Debug.Log(" Equipe Chameleon");
                RaycastManager.Instance.ShowReticuleDisplay(true);
            }
        }
        else
        {
            GrabItem(gameObject);
            if (loadingManager.Instance.isSceneHasTools())
            {
                if (m_lineRenderer)
                {
                    m_lineRenderer.enabled = true;
                }
                // The ray and reticle show when the remote is unlocked or forced on. Outside the
                // main menu they are hidden otherwise, and in the main menu they keep their
                // current state.
                if (SaveData.IsToolUnlocked(InventoryTools.ToolRemote) || m_alwaysShowGreenRayon)
                {
                    Debug.Log(" remote Unlocked or Always show ray");
                    RaycastManager.Instance.ShowReticuleDisplay(true);
                }
                else if (!loadingManager.Instance.isMainMenu())
                {
                    Debug.Log(" Not MainMenu");
                    RaycastManager.Instance.ShowReticuleDisplay(false);
                }
            }
        }
        m_reticleDisplay.setReticleInteraction(false, true);
    }

    void ActiveUIParent(bool _active)
    {
        // Reattaching restores the pose saved in Start. Detaching sets the parent to null, which
        // in Unity keeps the world pose.
        if (_active)
        {
            m_RemoteUI.transform.parent = m_RemoteUILocalParent;
            m_RemoteUI.transform.localPosition = m_RemoteUILocalPosition;
            m_RemoteUI.transform.localRotation = m_RemoteUILocalRotation;
        }
        else
        {
            m_RemoteUI.transform.parent = null;
        }
    }

    void SpawnArmchair()
    {
        // The chair is instantiated under the player rig at zero local pose. With no prefab,
        // m_armchair stays null, and the armchair calls in this class check for that first.
        if (m_armchairRef)
        {
            GameObject go = Instantiate(m_armchairRef, transform.parent);
            go.transform.localPosition = Constant.Vector3.zero;
            go.transform.localRotation = Constant.Quaternion.identity;
            m_armchair = go.GetComponent<Armchair>();
        }
    }

    public void ActivePez(bool _active)
    {
        if (m_armchair)
        {
            m_armchair.ActivePez(true);
        }
    }

    void OnEnable()
    {
        // Subscribes to input and pause. OnDisable removes the same handlers, so the two must stay
        // in step.
        Instance = this;
        m_Input = VRInput.Instance;
        m_Input.OnDown += HandleDown;
        m_Input.OnUp += HandleUp;
        m_Input.OnTouch += HandleTouch;
        m_Input.OnRelease += HandleRelease;
        m_Input.OnSwipe += HandleSwipe;

        PauseMenu.Instance.OnPause += HandlePause;
        m_curWaypoint = m_initTeleportWaypoint;
    }
    /// <summary>
    /// _show toggles the remote model. _showUIFinger enables or disables the GvrControllerVisual
    /// component, which is fetched lazily if Start has not yet found it.
    /// </summary>
    void showRemote(bool _show, bool _showUIFinger)
    {
        if (m_ourRemoteObject)
        {
            m_ourRemoteObject.SetActive(_show);
        }
        if (!m_controllerObject)
        {
            m_controllerObject = GetComponent<GvrControllerVisual>();
        }
        if (m_controllerObject)
        {
            m_controllerObject.enabled = _showUIFinger;
        }
    }

    public void HandlePause()
    {
        // On pause, a held item is stashed, dropped and replaced by the bare hand, so the ray can
        // drive the menu. On resume, the item comes back through RegrabObject.
        if (PauseMenu.Instance.isPaused())
        {
            m_handIsRemote = (m_grabbedObject == null);
            if (!m_handIsRemote && m_ourRemoteObject)
            {
                m_ourRemoteObject.SetActive(true);
            }

            if (m_disableInput)
                return;

            if (m_armchair)
            {
                m_armchair.ForceClosedInventory();
            }
            LineRendererShow(true);
            m_handIsRemote = (m_grabbedObject == null);
            if (!m_handIsRemote)
            {
                showRemote(true, true);
                m_grabbedObjectBeforePause = m_grabbedObject;
                DropItem(m_grabbedObject);
                GrabItem(gameObject);
            }
        }

        else if ((!m_inventory) || !m_inventory.isActive())
        {
            if (!m_handIsRemote && m_ourRemoteObject)
            {
                m_ourRemoteObject.SetActive(false);
            }
            if (m_disableInput)
                return;
            LineRendererConfigByTool();

            if (!m_handIsRemote)
            {
                showRemote(false, false);
                StartCoroutine(RegrabObject());
            }
        }
    }

    IEnumerator RegrabObject()
    {
        // Waits one frame before swapping back. The held object is dropped, then the stashed item
        // is regrabbed, or m_oldTool when the stashed item was a Rabbid.
        yield return null;
        if (m_grabbedObject != null && m_grabbedObjectBeforePause != null)
        {
            DropItem(m_grabbedObject);

            // On ne représente pas la marionnette à la sortie de pause
            if (!AIUtils.IsRabbid(m_grabbedObjectBeforePause))
            {
                GrabItem(m_grabbedObjectBeforePause);
            }
            else
            {
                GrabItem(m_oldTool);
            }
        }
    }

    void OnDisable()
    {
        m_Input.OnDown -= HandleDown;
        m_Input.OnUp -= HandleUp;
        m_Input.OnTouch -= HandleTouch;
        m_Input.OnRelease -= HandleRelease;
        m_Input.OnSwipe -= HandleSwipe;

        PauseMenu.Instance.OnPause -= HandlePause;
    }

    void OnDestroy()
    {
        // Saved play time is reset to zero while the remote is still locked.
        if (!SaveData.IsToolUnlocked(InventoryTools.ToolRemote))
        {
            m_timeUsed = 0;
        }
        SaveData.UpdateToolPlaytime(InventoryTools.ToolRemote, m_timeUsed);
    }

    private void OnGiveEvent(GameplayEvent _event)
    {
        m_giveEvent = _event as GiveEvent;
    }

    public void ElbowConfigChange()
    {
        PlayerManager.Instance.m_elbowConfig = (PlayerManager.Instance.m_elbowConfig + 1) % 2;
        leftRightHandedSet();
    }

    /// <summary>
    /// Recomputes the handedness offset from the stored baseline each time, so repeated calls do
    /// not stack offsets.
    /// </summary>
    private void leftRightHandedSet()
    {
        Transform tr = Camera.main.transform.parent;
        Vector3 pos = tr.position;
        Vector3 localPos = HalfHandPivot.transform.localPosition;

        // The first call records the current positions. Later calls start from those values, but a
        // pivot baseline that is exactly zero would be captured again.
        if (m_elbowInitialPositon.sqrMagnitude < 0.00001f)
        {
            m_playerInitialPositon = pos;
            m_elbowInitialPositon = localPos;
        }
        else
        {
            pos = m_playerInitialPositon;
            localPos = m_elbowInitialPositon;
        }
        float side = 0f;
        uint elbowConfig = 0;

        if (GvrSettings.Handedness == GvrSettings.UserPrefsHandedness.Left)
            elbowConfig = 1;

        PlayerManager.Instance.m_elbowConfig = elbowConfig;

        // Example: with an elbow offset of 0.2, a right-handed setup moves the pivot to x + 0.2
        // and a left-handed one to x - 0.2. When m_activeOffsetPlayerDependingOfHanded is set, the
        // rig moves the opposite way.
        switch (elbowConfig)
        {
            default:
            case 0: side = m_controlerConfig.m_elbowOffset; break;
            case 1: side = -m_controlerConfig.m_elbowOffset; break;
        }


        localPos.x += side;

        if (m_activeOffsetPlayerDependingOfHanded)
        {
            pos.x -= side;
            tr.position = pos;
        }
        HalfHandPivot.transform.localPosition = localPos;

        // The offset pivot position and the rig rotation become the resting elbow and chest yaw
        // that updateChest works from.
        m_ElbowLocalPositionInitial = localPos;
        m_chestTransform = tr.rotation;
    }

    void HandleInventory()
    {
        // Opens only when the remote is unlocked, the inventory is enabled and the player is not
        // shrunk. Otherwise, if no audio is playing, a voice hint explains why.
        if (SaveData.IsToolUnlocked(InventoryTools.ToolRemote))
        {
            if (m_inventoryEnable && (!isPlayerShrinked()))
            {
                Debug.Log("***********************");
                Debug.Log(" Inventory change Layer");
                Debug.Log("***********************");
                // Sets the ray's exclusion override to the complement of the inventory mask, so
                // while the inventory is open the remote ray hits only inventory layers.
                RaycastManager.Instance.m_remoteExclusionLayerOverride = ~(int)m_LayerInventory;
                m_modeIsItemSelection = true;
                OnInventoryOpen();
                SelectedObjectDisplayOff(ref m_selectedObject, ref m_shaderBackup);
                selectedObject(null);
                // A held item is stashed and the hand switched to the remote, the same way
                // HandlePause does it. HandleInventoryClose later restores it.
                m_handIsRemote = (m_grabbedObject == null);
                if (!m_handIsRemote)
                {
                    showRemote(true, true);
                    m_grabbedObjectBeforePause = m_grabbedObject;
                    DropItem(m_grabbedObject);
                    GrabItem(gameObject);
                }
                displayPliers(false);
            }
            else if (!m_inventoryEnable && (!AIUtils.IsAudioPlaying()))
            {
                if (!LaboSequencer.s_masterPlanRevealed)
                {
                    StartCoroutine(AIUtils.PlayTutorial(tutorialID.Tuto_Lab04_SYN_217, 0f));
                }
                else if (Random.Range(0f, 1000f) > 500f)
                {
                    StartCoroutine(AIUtils.PlayTutorial(tutorialID.Tuto_Lab04_GEN_51, 0f));
                }
                else
                {
                    StartCoroutine(AIUtils.PlayTutorial(tutorialID.Tuto_Lab04_SYN_217, 0f));
                }
            }
            else if (isPlayerShrinked() && (!AIUtils.IsAudioPlaying()))
            {
                if (m_playerShrinkSize == GiantEvent.shrinkSize.giant)
                {
                    if (Random.Range(0f, 1000f) > 500f)
                    {
                        StartCoroutine(AIUtils.PlayTutorial(tutorialID.Tuto_Common_SYN_211, 0f));
                    }
                    else { StartCoroutine(AIUtils.PlayTutorial(tutorialID.Tuto_Common_SYN_212, 0f)); }

                }
                else
                {
                    if (Random.Range(0f, 1000f) > 500f)
                    {
                        StartCoroutine(AIUtils.PlayTutorial(tutorialID.Tuto_Common_SYN_213, 0f));
                    }
                    else { StartCoroutine(AIUtils.PlayTutorial(tutorialID.Tuto_Common_SYN_191, 0f)); }
                }
            }
        }
    }

    /// <summary>
    /// Pause with a layer: controller visuals come on, any open inventory is force-closed, and the
    /// hand parts move to the given layer so the pause menu's ray settings see them.
    /// </summary>
    public void HandlePause(int _layer)
    {
        if (m_controllerObject)
        {
            m_controllerObject.controllerRenderer.enabled = true;
        }
        if (m_ddTouch)
        {
            m_ddTouch.gameObject.SetActive(true);
        }
        if (m_inventory.isActive())
        {
            HandleInventoryClose(true, false);
        }

        SwitchLayers(_layer);
        LineRendererShow(true);
        displayPliers(false);
    }

    public void QuitPause()
    {
        // Controller visuals stay hidden while the chameleon is held and are shown for anything
        // else, then layers and pliers are restored.
        if (AIUtils.IsChameleon(m_grabbedObject))
        {
            if (m_controllerObject)
            {
                m_controllerObject.controllerRenderer.enabled = false;
            }
            if (m_ddTouch)
            {
                m_ddTouch.gameObject.SetActive(false);
            }
        }
        else
        {
            if (m_controllerObject)
            {
                m_controllerObject.controllerRenderer.enabled = true;
            }
            if (m_ddTouch)
            {
                m_ddTouch.gameObject.SetActive(true);
            }
        }
        ResetLayers();
        displayPliers(true);
    }

    public void ChangeTool(GameObject _tool)
    {
        // A null argument stores the current item, so HandleInventoryClose sees no change and
        // swaps nothing.
        if (_tool)
        {
            m_newTool = _tool;
        }
        else
        {
            m_newTool = m_grabbedObject;
        }
    }

    public void HandleInventoryClose(bool _forcedExit, bool _detectGrab)
    {
        // A forced exit restores the ray layer unless paused. A grab close restores it whenever an
        // inventory item is pointed at, and swaps to m_newTool or, if none, m_oldTool.
        bool changeLayer = _forcedExit;
        if (changeLayer && !PauseMenu.Instance.isPaused())
        {
            Debug.Log("********************");
            Debug.Log(" Inventory : Resume change Layer");
            Debug.Log("********************");
            RaycastManager.Instance.ResetRemoteLayer();
        }
        if ((_detectGrab) && (m_pointedObject))
        {
            Debug.Log("********************");
            Debug.Log(" Inventory : Resume change Layer");
            Debug.Log("********************");
            RaycastManager.Instance.ResetRemoteLayer();

            if (m_newTool != m_grabbedObject)
            {
                DropItem(m_grabbedObject);
                GrabItem((m_newTool != null) ? m_newTool : m_oldTool);
            }
            changeLayer = true;
        }
        // Either path raises OnInventoryClose and restores pliers and ray. The stashed item comes
        // back only when no new tool was chosen. With neither path taken, only m_newTool is
        // cleared.
        if (changeLayer)
        {
            OnInventoryClose();
            displayPliers(true);
            LineRendererConfigByTool();
            if (!m_handIsRemote && m_newTool == null)
            {
                showRemote(false, false);
                StartCoroutine(RegrabObject());
            }
        }
        m_newTool = null;
    }

    public void LineRendererConfigByTool()
    {
        // Line and reticle follow the held usableItem's own flags when the remote is unlocked or
        // the ray is forced. With nothing usable held, both are hidden.
        if (m_grabbedUsableItem)
        {
            if (SaveData.IsToolUnlocked(InventoryTools.ToolRemote) || m_alwaysShowGreenRayon)
            {
                if (m_lineRenderer)
                {
                    m_lineRenderer.enabled = m_grabbedUsableItem.m_useLineRenderer;
                }
                Debug.Log(" Tool param : tool choice");
                RaycastManager.Instance.ShowReticuleDisplay(m_grabbedUsableItem.m_useReticule);
            }
            else
            {
                Debug.Log(" Tool param : remote not unlocked && ! always show ray");
                LineRendererShow(false);
            }
        }
        else
        {
            Debug.Log(" Tool param : nothing in hand");
            LineRendererShow(false);
        }
    }

    void LineRendererShow(bool _show)
    {
        if (m_lineRenderer)
        {
            m_lineRenderer.enabled = _show;
        }
        RaycastManager.Instance.ShowReticuleDisplay(_show);
    }

    void SwitchLayers(int layer)
    {
        // Records the hand's, held item's and reticle's layers before moving the hand, remote,
        // reticle, controller renderer and touch point to the given layer.
        m_selfLayer = gameObject.layer;
        m_toolLayer = m_grabbedObject ? m_grabbedObject.layer : 0;
        m_reticleLayer = m_reticle.layer;

        gameObject.layer = layer;
        if (m_ourRemoteObject)
        {
            m_ourRemoteObject.layer = layer;
        }
        m_reticle.layer = layer;
        if (m_controllerObject)
        {
            m_controllerObject.controllerRenderer.gameObject.layer = layer;
        }
        if (m_ddTouch)
        {
            m_ddTouch.gameObject.layer = layer;
        }
    }

    void ResetLayers()
    {
        // Restores fixed layers for the hand, reticle and remote. Only the held item gets back the
        // layer saved by SwitchLayers.
        gameObject.layer = (int)Constant.Layer.Interactive;
        m_reticle.layer = (int)Constant.Layer.IgnoreRaycast;
        if (m_grabbedObject)
        {
            m_grabbedObject.layer = m_toolLayer;
        }
        if (m_ourRemoteObject)
        {
            m_ourRemoteObject.layer = (int)Constant.Layer.Default;
        }
    }

    void updateChest()
    {
        // Keeps a chest yaw that trails the head with a 60 degree dead zone. angleRotate is head
        // yaw minus chest yaw, brought into the range 0 to 360.
        float playerCurrentAngle = Camera.main.transform.eulerAngles.y;
        float chestAngle = m_chestTransform.eulerAngles.y;
        float angleRotate = playerCurrentAngle - chestAngle;
        float angleMyParent = playerCurrentAngle - m_myParentTransform.eulerAngles.y;
        if (angleRotate < 0f)
        {
            angleRotate += 360f;
        }

        // Past the dead zone, the chest is pulled to exactly 60 degrees behind. Example: chest at
        // 0 and head at 100 gives angleRotate 100, so the chest turns to 40. With the head at 250
        // the chest turns to 310, which is 60 on the other side.
        if (angleRotate > 60f && angleRotate <= 180f)
        {
            m_chestTransform = Quaternion.Euler(0f, (angleRotate - 60f), 0f) * m_chestTransform;
        }
        else if (angleRotate < 300f && angleRotate > 180f)
        {
            m_chestTransform = Quaternion.Euler(0f, (angleRotate + 60f), 0f) * m_chestTransform;
        }
        else
        {
            // Inside the dead zone, the angle between head and rig is folded once by 360. The
            // chest then eases toward the rig rotation only while the held object is moving (speed
            // squared above 0.1) and the head is within 40 degrees of the rig.
            if (angleMyParent <= -360f)
            {
                angleMyParent += 360;
            }
            if (angleMyParent >= 360)
            {
                angleMyParent -= 360;
            }

            if (m_lastSpeed.sqrMagnitude > 0.1f)
            {
                if ((angleMyParent > 0f && angleMyParent < 40f) ||
                    (angleMyParent < 0f && angleMyParent > -40f) ||
                    angleMyParent > 320f)
                {
                    m_chestTransform = Quaternion.Lerp(m_chestTransform, m_myParentTransform.rotation, Time.deltaTime * 2);
                }
            }
        }
        // The resting elbow offset is turned by the chest's rotation relative to the rig, so the
        // pivot swings around the body with the chest.
        HalfHandPivot.transform.localPosition = (m_chestTransform * Quaternion.Inverse(m_myParentTransform.rotation) * m_ElbowLocalPositionInitial);
    }

    void updatePosition()
    {
        // The hand takes the pivot's rotation. The arm angles are measured relative to the rig, so
        // turning the rig alone does not change arm length.
        transform.rotation = m_halfHandPivotTransform.rotation;
        Quaternion rotationExtract = Quaternion.Inverse(m_myParentTransform.rotation) * m_halfHandPivotTransform.rotation;
        m_vecAngleArm = rotationExtract.eulerAngles;

        float armLenght = ArmLenghtGet(m_vecAngleArm.y);

        // Folds the Euler pitch into 0 to 180. Example: x = 350 gives 10 and x = 30 gives 30. The
        // curve is sampled at that value over 90.
        float angleArmX = 180f - Mathf.Abs(m_vecAngleArm.x - 180f);
        float v = m_controlerConfig.m_verticalLenght.Evaluate(angleArmX / 90f);
        // Unity reports upward pitch as 270 to 360, so this branch blends toward the top length
        // and the other toward the bottom length. The curve value weights the yaw-based length.
        if (m_vecAngleArm.x >= 90f)
        {
            armLenght = Mathf.Lerp(m_controlerConfig.m_armLenghtTopForRightLeftHanded, armLenght, v);
        }
        else
        {
            armLenght = Mathf.Lerp(m_controlerConfig.m_armLenghtBottom, armLenght, v);
        }
        // The hand sits that far along the pivot's forward, scaled by the rig's x scale so shrunk
        // or giant rigs keep proportional reach.
        Vector3 pos = m_halfHandPivotTransform.position + m_halfHandPivotTransform.forward * armLenght * m_myParentTransform.localScale.x;
        m_myTransform.position = pos;
    }
    public float ArmLenghtGet(float _angle)
    {
        return m_controlerConfig.ArmLenghtGet(_angle, (elbowConfig)PlayerManager.Instance.m_elbowConfig);
    }

    void updateGrabbedItem()
    {
        // Tools sit ahead of the hand by the tool offset scaled with the rig. Toys and Rabbids sit
        // at the hand. Other objects use UpdateGrabbedObject. Play time accrues only for tools and
        // the bare hand.
        if (gameObject && m_grabbedObject)
        {
            if (!gameObject.Equals(m_grabbedObject))
            {
                if (AIUtils.IsTool(m_grabbedObject))
                {
                    m_grabbedObject.transform.rotation = m_halfHandPivotTransform.rotation * m_grabRotation;
                    m_grabbedObject.transform.position = m_myTransform.position +
                        m_myTransform.forward * (m_distanceItem + m_controlerConfig.m_toolOffset * m_myParentTransform.localScale.x);
                    m_timeUsed += Time.deltaTime;
                }
                else if (AIUtils.IsToy(m_grabbedObject) || AIUtils.IsRabbid(m_grabbedObject))
                {
                    m_grabbedObject.transform.rotation = m_halfHandPivotTransform.rotation * m_grabRotation;
                    m_grabbedObject.transform.position = m_myTransform.position + m_myTransform.forward * m_distanceItem;
                }
                else
                {
                    UpdateGrabbedObject();
                }
            }
            else
            {
                m_timeUsed += Time.deltaTime;
            }
        }
    }

    void UpdateGrabbedObject()
    {
        // Target point ahead of the hand by the config's grab offset for the current arm yaw, plus
        // the length of m_offsetToTransform.
        Vector3 finalPos = transform.position +
            transform.forward * m_controlerConfig.GrabbedOffsetGet(m_vecAngleArm.y, (elbowConfig)PlayerManager.Instance.m_elbowConfig) +
            transform.forward * m_offsetToTransform.magnitude;
        // Eases in after a grab. Example: with m_grabTime 0.1, the first frame uses t = 0, which
        // is the origin, and at 0.05 s left it uses t = 0.5.
        if (m_curGrabTime > 0)
        {
            finalPos = Vector3.Lerp(m_objectOriginPos, finalPos, (m_grabTime - m_curGrabTime) / m_grabTime);
            m_curGrabTime -= Time.deltaTime;
        }
        Rigidbody rb = m_grabbedObject.GetComponent<Rigidbody>();
        // With a rigidbody, the object is shifted so its centre of mass, rather than its pivot,
        // lands on the target.
        if (rb)
        {
            m_grabbedObject.transform.position = finalPos - (rb.worldCenterOfMass - m_grabbedObject.transform.position);
        }
        else
        {
            m_grabbedObject.transform.position = finalPos;
        }
        // Keeps the rotation relative to the hand that was captured at grab time.
        m_grabbedObject.transform.rotation = transform.rotation * m_objectOriginRot;
    }

    void UpdateRaycast(RaycastHit _hit)
    {
        // Computes the line end rbPos from the hit and, in tool mode, turns changes of the pointed
        // collider into exit and enter calls.
        Transform tr = m_canonTransform;
        Vector3 rbPos = tr.position;

        Collider coll = _hit.collider;
        if (m_alwaysShowGreenRayon)
        {
            if (coll)
            {
                rbPos += tr.forward * _hit.distance;
            }
            else
            {
                rbPos += tr.forward * m_RayLength;
            }
        }
        if (PauseMenu.Instance.isPaused())
        {
            if (coll)
            {
                rbPos += tr.forward * _hit.distance;
            }
            else
            {
                rbPos += tr.forward * m_RayLength;
            }
        }
        else if (m_inventory && m_inventory.isActive())
        {
            rbPos += tr.forward * m_RayLength;
            if (coll)
            {
                selectedObject(coll.gameObject);
                rbPos = _hit.point;
            }
            else
            {
                selectedObject(null);
            }
        }
        else if (SaveData.IsToolUnlocked(InventoryTools.ToolRemote) || m_alwaysShowGreenRayon || m_raycastToGrabPliersInSurgery)
        {
            // The line is drawn at the grab ray length scaled by the rig, and cut short at the hit
            // when the hit is closer.
            rbPos += tr.forward * (m_controlerConfig.m_grabLrayRenderLength * m_myParentTransform.localScale.x);
            if (coll)
            {
                if (_hit.distance < (m_controlerConfig.m_grabLrayRenderLength * m_myParentTransform.localScale.x))
                {
                    rbPos = _hit.point;
                }
            }
            if (m_raycastToGrabPliersInSurgery && m_lineRenderer)
            {
                m_lineRenderer.enabled = true;
            }
            // Enter and exit run only when the collider changes. The previous one gets its exit
            // before the new one is tested.
            if (coll != m_lastCollider)
            {
                if (m_lastCollider)
                {
                    OnItemRaycastCollisionExit(m_lastCollider.gameObject);
                }
                if (coll)
                {
                    // Detection range scales with the rig, except that switches use a fixed 2
                    // units.
                    float dist = m_controlerConfig.m_grabLrayDetection * m_myParentTransform.localScale.x;
                    if (AIUtils.IsSwitch(coll.gameObject))
                    {
                        dist = 2;
                    }
                    if (_hit.distance < dist)
                    {
                        int layer = coll.gameObject.layer;
                        // In surgery mode only remotes can be entered, and the reticle is hidden
                        // for anything else.
                        if (m_raycastToGrabPliersInSurgery)
                        {
                            if (AIUtils.IsRemote(coll.gameObject))
                            {
                                OnItemRaycastCollisionEnter(coll.gameObject);
                            }
                            else
                            {
                                Debug.Log(" surgery : refuse reticule");
                                RaycastManager.Instance.ShowReticuleDisplay(false);
                            }
                        }
                        else if (AIUtils.IsPlayerInteractive(layer))
                        {
                            OnItemRaycastCollisionEnter(coll.gameObject);
                        }
                        else if (AIUtils.IsRabbid(coll.gameObject))
                        {
                            // A Rabbid's hit collider sits on a child, so the parent object and
                            // its layer are what get tested and entered.
                            GameObject rabbid = coll.transform.parent.gameObject;
                            layer = rabbid.layer;
                            if (AIUtils.IsPlayerInteractive(layer))
                            {
                                OnItemRaycastCollisionEnter(rabbid);
                            }
                        }
                    }
                    else
                    {
                        // An out-of-range hit is stored as null, so the same collider triggers
                        // enter again once it comes within range.
                        coll = null;
                    }
                }
                m_lastCollider = coll;
            }
        }
        else if (!loadingManager.Instance.isSceneHasTools() && m_lineRenderer)
        {
            m_lineRenderer.enabled = false;
        }

        if (m_lineRenderer)
        {
            // The line's two points are updated only while it is visible or one of the forcing
            // flags is set.
            if (m_lineRenderer.enabled || m_alwaysShowGreenRayon || m_raycastToGrabPliersInSurgery)
            {
                m_lineRenderer.SetPosition(0, tr.position);
                m_lineRenderer.SetPosition(1, rbPos);
            }
        }
    }

    public void stopRaycastToGrabPliersInSurgery()
    {
        // Leaves surgery pointing: the current target gets its exit call and the reticle is
        // hidden.
        if (m_raycastToGrabPliersInSurgery)
        {
            m_raycastToGrabPliersInSurgery = false;
            if (m_lastCollider != null)
            {
                OnItemRaycastCollisionExit(m_lastCollider.gameObject);
            }
            Debug.Log(" stop raycast from surgery");
            RaycastManager.Instance.ShowReticuleDisplay(false);
        }


    }

    void selectedObject(GameObject _obj)
    {
        // Tracks what the inventory ray points at. The display calls run only for objects that
        // IsInventoryUI accepts, using the separate eye backup array.
        if (m_pointedObject != _obj)
        {
            if (m_pointedObject && AIUtils.IsInventoryUI(m_pointedObject))
            {
                SelectedObjectDisplayOff(ref m_pointedObject, ref m_shaderBackupEye);
            }
            m_pointedObject = _obj;
            if (m_pointedObject && AIUtils.IsInventoryUI(m_pointedObject))
            {
                SelectedObjectDisplayOn(m_pointedObject, ref m_shaderBackupEye);
            }
        }
    }

    bool GetDisplayTuto()
    {

        // Each check vetoes the remote tutorial UI. Being locked, pressing, shrunk or having the
        // inventory open blocks it outright.
        if (!SaveData.IsToolUnlocked(InventoryTools.ToolRemote))
        {
            return false;
        }

        if (m_touchpadDown)
        {
            return false;
        }

        if (isPlayerShrinked())
        {
            return false;
        }

        if (InventoryManager.Instance.isActive())
        {
            return false;
        }

        // Together these two checks reject any frame where the held object moves with squared
        // speed above 0.1, whatever the look timer says.
        if (m_timeLookRemote < 0.3f && m_lastSpeed.sqrMagnitude > 0.1f)
        {
            return false;
        }

        if (m_timeLookRemote >= 0.3f && m_lastSpeed.sqrMagnitude > 0.1f)
        {
            return false;
        }


        // A dot of 0.7071 means the hand's forward must be within 45 degrees of world up.
        if (Vector3.Dot(m_myTransform.forward, Constant.Vector3.up) < 0.70710677f)
        {
            return false;
        }
        // The double cross product gives world up with its component along the pivot forward
        // removed. Comparing it with the hand's up tests how far the remote is rolled face-up
        // around its pointing axis.
        Vector3 hPFwd = HalfHandPivot.transform.forward;
        Vector3 cross = Vector3.Cross(Constant.Vector3.up, hPFwd);
        cross = Vector3.Cross(hPFwd, cross);
        if (Vector3.Dot(cross.normalized, transform.up) < m_controlerConfig.m_UIRemoteAngleDot)
        {
            return false;
        }

        Vector3 toT = transform.position - Camera.main.transform.position;
        float facingDot = Vector3.Dot(toT.normalized, Camera.main.transform.forward);
        // Hysteresis: to appear, the hand must be within about 20 degrees of the view direction
        // (dot 0.9397). Once shown, it stays until past about 30 degrees (dot 0.8660).
        if (!m_tutoIsShown)
        {
            if (facingDot < 0.93969262f)
            {
                return false;
            }
        }
        else
        if (facingDot < 0.86602539f)
        {
            return false;
        }
        return true;
    }
    void ApplyRemoteUIAlpha()
    {
        // Writes the same alpha to the _Alpha property of every cached image material and to the
        // colour alpha of every cached text.
        for (int i = 0; i < m_RemoteUIMaterialsCount; i++)
        {
            m_RemoteUIMaterials[i].SetFloat(m_alphaHash, m_remoteUIAlpha);
        }

        for (int i = 0; i < m_RemoteUITextsCount; i++)
        {
            Color color = m_RemoteUITexts[i].color;
            color.a = m_remoteUIAlpha;
            m_RemoteUITexts[i].color = color;
        }
    }

    IEnumerator RemoteUIAlphaCoroutine(bool _show)
    {
        // The UI is activated and reattached before fading. At 4 units per second a full fade
        // takes about 0.25 s.
        m_RemoteUI.SetActive(true);
        ActiveUIParent(true);
        while (true)
        {
            if (_show)
            {
                m_remoteUIAlpha += 4 * Time.deltaTime;
                if (m_remoteUIAlpha > 1f)
                {
                    m_remoteUIAlpha = 1f;
                    break;
                }
            }
            else
            {
                m_remoteUIAlpha -= 4 * Time.deltaTime;
                // Reaching zero deactivates and detaches the UI again, ending the fade-out where
                // Start left it.
                if (m_remoteUIAlpha < 0f)
                {
                    m_remoteUIAlpha = 0f;
                    m_RemoteUI.SetActive(false);
                    ActiveUIParent(false);
                    break;
                }
            }
            ApplyRemoteUIAlpha();
            yield return null;
        }
    }

    void ShowRemoteDebug(bool _show)
    {
        // Acts only on a change of state. Showing first relabels the tool line for the held
        // usableItem, and any running fade is stopped so two fades never run at once.
        if (_show != m_tutoIsShown)
        {
            if (_show)
            {
                var tool = m_grabbedObject.GetComponent<usableItem>();
                OverrideTutoRemoteUI(tool);
            }
            if (m_updateRemoteUIAlphaCoroutine != null)
            {
                StopCoroutine(m_updateRemoteUIAlphaCoroutine);
                m_updateRemoteUIAlphaCoroutine = null;
            }
            m_updateRemoteUIAlphaCoroutine = StartCoroutine(RemoteUIAlphaCoroutine(_show));
        }
        m_tutoIsShown = _show;
    }
    void UpdateTutoRemote()
    {
        if (GetDisplayTuto())
        {
            // Example: while the conditions hold, the timer climbs from 0 and shows the UI after
            // 0.3 s. Repeat calls are ignored by ShowRemoteDebug.
            m_timeLookRemote = Mathf.Max(0f, m_timeLookRemote + Time.deltaTime);
            if (m_timeLookRemote > 0.3f)
            {
                ShowRemoteDebug(true);
            }
        }
        else
        {
            // On failure, Min snaps any positive time down to at most zero. A further 0.3 s of
            // failure hides the UI and resets the timer.
            m_timeLookRemote = Mathf.Min(0f, m_timeLookRemote - Time.deltaTime);
            if (m_timeLookRemote < -0.3f)
            {
                m_timeLookRemote = 0;
                ShowRemoteDebug(false);
            }
        }
    }

    public void ShowInventorytuto(bool _active)
    {
        m_InventoryTutoUI.SetActive(_active);
    }

    /// <summary>
    /// Smoothed velocity of the held object, updated in Update.
    /// </summary>
    public Vector3 Speed { get { return m_lastSpeed; } }

    private void Update()
    {
        if (m_RemoteUI != null)
        {
            UpdateTutoRemote();
        }
        // A change in the platform's handedness setting is detected each frame and re-runs the
        // elbow setup.
        uint elbowConfig = 0;

        if (GvrSettings.Handedness == GvrSettings.UserPrefsHandedness.Left)
            elbowConfig = 1;

        if (elbowConfig != PlayerManager.Instance.m_elbowConfig)
        {
            leftRightHandedSet();
        }

        // In emulator mode, orientation is eased at 20 times deltaTime instead of copied directly.
        if (m_emulatorActive)
        {
            m_halfHandPivotTransform.localRotation = Quaternion.Lerp(m_halfHandPivotTransform.localRotation, GvrController.Orientation, 20 * Time.deltaTime);
        }
        else
        {
            m_halfHandPivotTransform.localRotation = GVRProxy.Orientation;
        }
        // Order matters: chest, then hand position, then held item, so each step uses the pose
        // from the step before.
        updateChest();
        updatePosition();

        updateGrabbedItem();

        if (m_grabbedObject)
        {
            // Velocity uses unscaled time, so it keeps working when time scale is zero, and is
            // blended half and half with the previous value. Example: 0.02 units moved in 0.02 s
            // is 1 unit/s, blended from 0 to 0.5.
            m_lastSpeed = Vector3.Lerp(m_lastSpeed, (m_grabbedObject.transform.position - m_lastPosition) / Time.unscaledDeltaTime, 0.5f);
            m_lastPosition = m_grabbedObject.transform.position;
        }
        if (RaycastManager.Instance != null)
        {
            RaycastHit hit = RaycastManager.Instance.GetRemoteRaycastHit();
            UpdateRaycast(hit);
        }
    }

    private void OnTriggerEnter(Collider _collider)
    {
        // Physical overlap with armchair slots. It is ignored while the inventory is open or when
        // the collider belongs to the held object.
        if (m_inventory && m_inventory.isActive())
        {
            return;
        }

        if (m_grabbedObject == _collider.gameObject)
        {
            return;
        }

        if (m_armchair)
        {
            m_isInStanag = m_armchair.StanagEnter(_collider.gameObject, true, out m_interactWithStanag);

        }
    }

    void OnItemRaycastCollisionEnter(GameObject collisionGO)
    {
        if (m_inventory && m_inventory.isActive())
        {
            return;
        }

        if (m_grabbedObject == collisionGO)
        {
            return;
        }

        bool isInStanag = false;
        bool interactWithStanag = false;
        // The slot interaction flag is taken only when entering from outside a slot, so moving
        // between slots keeps the first slot's value.
        if (m_armchair)
        {
            isInStanag = m_armchair.StanagEnter(collisionGO, false, out interactWithStanag);
            if (!m_isInStanag)
            {
                m_interactWithStanag = interactWithStanag;
            }
            m_isInStanag = isInStanag;

        }
        if (!isInStanag)
        {
            // Outside slots, pointing matters only while a tool is held, and only for interactive
            // layers or other tools.
            if (!AIUtils.IsTool(m_grabbedObject))
            {
                return;
            }

            int layer = collisionGO.layer;
            if (!AIUtils.IsPlayerInteractive(layer) && !AIUtils.IsTool(collisionGO))
            { // C'est pas un item. RIP.
                return;
            }

            // A switch that cannot toggle gets no highlight and does not hide the tool.
            bool forbidRoll = AIUtils.IsSwitch(collisionGO) && !collisionGO.GetComponent<GPE_Switch>().CanToggle();

            if (!forbidRoll)
            {
                // Highlight swaps from the previous selection to the new one only when the held
                // usableItem allows grabbing.
                if (m_grabbedUsableItem && m_grabbedUsableItem.IsGrabAllowed())
                {
                    SelectedObjectDisplayOff(ref m_selectedObject, ref m_shaderBackup);
                    SelectedObjectDisplayOn(collisionGO, ref m_shaderBackup);
                    m_reticleDisplay.setReticleInteraction(true, false);
                }
            }

            if (!AIUtils.IsChameleon(m_grabbedObject) && !forbidRoll)
            {
                // Pointing at a grab target hides the held tool and shows the remote, except while
                // the chameleon is held.
                ToolShow(false);
                if (m_raycastToGrabPliersInSurgery)
                {
                    if (AIUtils.IsRemote(collisionGO))
                    {
                        Debug.Log(" raycast : can catch plier");
                        RaycastManager.Instance.ShowReticuleDisplay(true);
                    }
                }
                else
                {
                    LineRendererShow(true);
                }
            }
            // Stored even when no highlight was applied. CanTryGrab separately rules out switches.
            m_selectedObject = collisionGO;
        }

        else if (AIUtils.IsTool(m_grabbedObject))
        {
            LineRendererShow(true);
            m_reticleDisplay.setReticleInteraction(m_interactWithStanag, false);
        }
    }

    void OnTriggerExit(Collider _collider)
    {
        if (m_grabbedObject == _collider.gameObject)
        {
            return;
        }

        // Leaving a slot trigger clears both slot flags unconditionally.
        if (m_armchair)
        {
            m_armchair.StanagExit(_collider.gameObject, true);
            m_isInStanag = false;
            m_interactWithStanag = false;

        }
    }

    void OnItemRaycastCollisionExit(GameObject collisionGO)
    {
        if (m_grabbedObject == collisionGO)
        {
            return;
        }
        bool isInStanag = false;
        if (m_armchair)
        {
            isInStanag = m_armchair.StanagExit(collisionGO, false);
            m_isInStanag = false;
            m_interactWithStanag = false;
        }
        // Early returns below leave m_selectedObject as it was. Only the full path clears it and
        // reconfigures the line.
        if (!isInStanag)
        {
            if (!AIUtils.IsTool(m_grabbedObject))
            {
                return;
            }

            if (m_inventory && m_inventory.isActive() && (!m_selectedObject))
            {
                return;
            }

            // Mapped to the parent so it matches the Rabbid object that enter stored.
            if (AIUtils.IsRabbid(collisionGO.gameObject))
            {
                collisionGO = collisionGO.transform.parent.gameObject;
            }

            if (isPlayerShrinked())
            {
                m_reticleDisplay.setReticleInteraction(false, false);
            }

            // Leaving the selected object removes its highlight, unless it is a locked switch, and
            // brings the tool back unless the chameleon is held.
            if (collisionGO == m_selectedObject)
            {
                bool forbidRoll = AIUtils.IsSwitch(collisionGO) && !collisionGO.GetComponent<GPE_Switch>().CanToggle();


                if (!forbidRoll)
                {
                    SelectedObjectDisplayOff(ref m_selectedObject, ref m_shaderBackup);
                    m_reticleDisplay.setReticleInteraction(false, false);
                }

                if (!AIUtils.IsChameleon(m_grabbedObject))
                {
                    ToolShow(true);
                }
            }
        }
        else
        {
            m_reticleDisplay.setReticleInteraction(false, false);
        }
        m_selectedObject = null;
        LineRendererConfigByTool();
    }

    public void ToolShow(bool _show)
    {
        // For a real held item: the item is toggled, and the remote model is shown opposite to it,
        // with finger UI only for tools. The item's own event system gets a ShowEvent.
        if (m_grabbedObject && (!AIUtils.IsRemote(m_grabbedObject)))
        {
            m_grabbedObject.SetActive(_show);
            if (!AIUtils.IsChameleon(m_grabbedObject))
            {
                if (_show)
                {
                    if (m_controllerObject)
                    {
                        m_controllerObject.controllerRenderer.enabled = true;
                    }
                    if (m_ddTouch)
                    {
                        m_ddTouch.gameObject.SetActive(true);
                    }
                }
                if (AIUtils.IsTool(m_grabbedObject))
                {
                    showRemote(!_show, true);
                }
                else
                {
                    showRemote(!_show, false);
                }
                GameplayEventSystem gameEvent = m_grabbedObject.GetComponent<GameplayEventSystem>();
                if (gameEvent)
                {
                    ShowEvent show = new ShowEvent(_show);
                    gameEvent.SendEvent(show);
                }
            }
            else
            {
                if (m_controllerObject)
                {
                    m_controllerObject.controllerRenderer.enabled = false;
                }
                if (m_ddTouch)
                {
                    m_ddTouch.gameObject.SetActive(false);
                }
            }
        }

        // For the held remote, showing restores the controller visuals and hides the pliers while
        // the remote is still locked.
        if (_show && AIUtils.IsRemote(m_grabbedObject)) //when QuitPause
        {
            if (m_controllerObject)
            {
                m_controllerObject.controllerRenderer.enabled = true;
            }
            if (m_ddTouch)
            {
                m_ddTouch.gameObject.SetActive(true);
            }
            if (!SaveData.IsToolUnlocked(InventoryTools.ToolRemote) && m_pliersExtension) // replace auto Pliers
            {
                m_pliersExtension.SetActive(false);
            }
        }
    }

    public void displayPliers(bool _display)
    {
        // No effect until the remote tool is unlocked.
        if (!SaveData.IsToolUnlocked(InventoryTools.ToolRemote))
        {
            return;
        }
        if (m_pliersExtension)
        {
            m_pliersExtension.SetActive(_display);
        }
    }

    void SelectedObjectDisplayOn(GameObject _selectedObject, ref Shader[] _shaderBackup)
    {
        if (AIUtils.IsInventoryUI(_selectedObject))
        {
            return;
        }

        Renderer[] renderer;
        // Renderer source: a Rabbid's skins, otherwise skinned meshes, otherwise plain meshes.
        // Switches that cannot toggle are skipped.
        if (AIUtils.IsRabbid(_selectedObject))
        {
            renderer = _selectedObject.GetComponent<NPC_Controller>().m_skins;
        }
        else
        {
            if (_selectedObject.layer == (int)Constant.Layer.Switch)
            {//switch
                GPE_Switch gs = _selectedObject.GetComponent<GPE_Switch>();
                if (gs && (!gs.CanToggle()))
                {
                    return;
                }
            }
            renderer = _selectedObject.GetComponentsInChildren<SkinnedMeshRenderer>();
            if (renderer.Length == 0)
            {
                renderer = _selectedObject.GetComponentsInChildren<MeshRenderer>();
            }
        }
        if (renderer.Length > 0)
        {
            int iteration = 0;
            foreach (Renderer skin in renderer)
            {
                // Stops at the first renderer already using shaderSelected, so a second call on a
                // highlighted object does not back up the highlight shader in place of the
                // original.
                if (skin.material.shader == shaderSelected)
                {
                    return;
                }
                else
                {
                    // Only the first MaxShaderBackup renderers are backed up. Later ones are still
                    // switched to the highlight. Using .material gives each renderer its own
                    // material instance.
                    if (iteration < MaxShaderBackup)
                    {
                        _shaderBackup[iteration] = skin.sharedMaterial.shader;
                        iteration++;
                    }
                    skin.material.shader = shaderSelected;
                }
            }
            // The rollover sound plays through the Wwise sound engine on the highlighted object.
            AkSoundEngine.PostEvent("Play_Rollover_Point", _selectedObject);
        }
    }

    void SelectedObjectDisplayOff(ref GameObject _selectedObject, ref Shader[] _shaderBackup)
    {
        // Taken by ref so the caller's field is cleared. The hand itself has no highlight to undo.
        if (_selectedObject == gameObject)
        {
            _selectedObject = null;
            return;
        }
        if (_selectedObject && (!AIUtils.IsInventoryUI(_selectedObject)))
        {

            Renderer[] renderer;
            if (AIUtils.IsRabbid(_selectedObject))
            {
                renderer = _selectedObject.GetComponent<NPC_Controller>().m_skins;
            }
            else
            {
                renderer = _selectedObject.GetComponentsInChildren<SkinnedMeshRenderer>();
                if (renderer.Length == 0)
                {
                    renderer = _selectedObject.GetComponentsInChildren<MeshRenderer>();
                }
            }
            if (renderer.Length > 0)
            {
                int iteration = 0;
                // Restores saved shaders in the same renderer order, for at most MaxShaderBackup
                // renderers.
                foreach (Renderer skin in renderer)
                {
                    if (iteration < MaxShaderBackup)
                    {
                        skin.material.shader = _shaderBackup[iteration];
                        iteration++;
                    }
                }
            }
        }
        _selectedObject = null;
    }

    public void DisplaySelectObjectInStanag(GameObject _obj, bool _display)
    {
        if (_display)
        {
            m_reticleDisplay.setReticleInteraction(true, false);
            SelectedObjectDisplayOn(_obj, ref m_shaderBackup);
            LineRendererShow(true);
        }
        else
        {
            m_reticleDisplay.setReticleInteraction(false, false);
            // Clears the local copy of _obj through the ref, not the caller's variable.
            SelectedObjectDisplayOff(ref _obj, ref m_shaderBackup);
            LineRendererConfigByTool();
        }
    }

    void HandleDown()
    {
        if (m_disableInput)
            return;

        m_touchpadDown = true;
        // While the inventory is open, a press does nothing. Otherwise it grabs the selected
        // target or, outside emulator mode, uses the held item.
        if (m_inventory && m_inventory.isActive())
        {
        }
        else
        {
            if (CanTryGrab())
            {
                TryGrabItem();
            }
            else if (m_grabbedObject && !m_emulatorActive)
            {
                ActivateGrabbedItem();
            }
        }
    }

    void HandleUp()
    {
        if (m_disableInput)
            return;

        m_touchpadDown = false;
        // Releasing the pad throws a held non-tool. LaunchItem ignores tools.
        if (m_grabbedObject)
        {
            LaunchItem();
        }
    }

    void HandleTouch()
    {
        if (m_disableInput)
            return;

        m_touchpadTouched = true;
        // In emulator mode, a touch starts what a press starts on hardware.
        if (m_emulatorActive)
        {
            if (CanTryGrab())
            {
                TryGrabItem();
            }
            else if (m_grabbedObject)
            {
                ActivateGrabbedItem();
            }
        }
    }

    bool CanTryGrab()
    {
        // Needs a selected non-switch target and a held usableItem that allows grabbing.
        return m_selectedObject && m_selectedObject.layer != (int)Constant.Layer.Switch && m_grabbedUsableItem && m_grabbedUsableItem.IsGrabAllowed();
    }

    void ActivateGrabbedItem()
    {
        bool munitionCaptured = false;

        // With a tool held, capture is tried first, with the gun's current projectile if it has
        // one. The item's use() runs only if nothing was captured.
        if (AIUtils.IsTool(m_grabbedObject))
        {
            // Give selection may failed and projectile may stays not given.
            // So this part is here to grab it if possible on clic.
            // If projectile was already grabbed, a empty gun is displayed and touching C gives the projectile back.

            itemChameleonGun icg = m_grabbedObject.GetComponent<itemChameleonGun>();
            if (icg && icg.HasProjectile())
            {
                var projectile = icg.CurrentMunition;
                munitionCaptured = CaptureItem(projectile);
                if (munitionCaptured)
                {
                    // to udpate gun visual
                    icg.GrabMunition();
                }
            }
            else
            {
                munitionCaptured = CaptureItem(null);
            }
        }

        if (!munitionCaptured)
        {
            usableItem uItem = m_grabbedObject.GetComponent<usableItem>();
            if (uItem)
            {
                uItem.use();
            }
        }
    }

    void HandleRelease()
    {
        if (m_disableInput)
            return;

        m_touchpadTouched = false;
        if (m_inventory && m_inventory.isActive())
        {
        }
        else if (m_emulatorActive)
        {
            LaunchItem();
        }
    }

    void LaunchItem()
    {
        // A thrown non-tool leaves with the smoothed hand velocity, and the hand returns to
        // m_oldTool.
        if (!AIUtils.IsTool(m_grabbedObject))
        {
            Rigidbody rb = m_grabbedObject.GetComponent<Rigidbody>();
            if (rb)
            {
                rb.velocity = m_lastSpeed;
            }

            DropItem(m_grabbedObject);
            GrabItem(m_oldTool);

            // If the throw happens inside a slot, the remote and line stay shown and the reticle
            // follows the slot flag.
            if (m_isInStanag)
            {
                ToolShow(false);
                LineRendererShow(true);
                if (m_interactWithStanag)
                {
                    m_reticleDisplay.setReticleInteraction(true, false);
                }
                else
                {
                    m_reticleDisplay.setReticleInteraction(false, false);
                }
            }
            else
            {
                m_reticleDisplay.setReticleInteraction(false, false);
            }
        }
    }

    void HandleSwipe(VRInput.SwipeDirection swipe, Vector2 _position)
    {
        if (m_disableInput)
            return;

        // Only outside pause and where the inventory is allowed: a down swipe toggles the
        // inventory, and an up swipe only closes it.
        if (!PauseMenu.Instance.isPaused() && loadingManager.Instance.isInventoryAllowed())
        {
            if (swipe == VRInput.SwipeDirection.DOWN)
            {
                if (m_inventory && m_inventory.isActive())
                {
                    HandleInventoryClose(true, false);
                }
                else
                    HandleInventory();
            }
            else if (swipe == VRInput.SwipeDirection.UP)
            {
                if (m_inventory && m_inventory.isActive())
                {
                    HandleInventoryClose(true, false);
                }
            }
        }

        if (m_debug)
        {
            if (!m_debugTouchLastPosition.Equals(_position))
            {
                // Debug trail: the touch position is placed 3 units in front of the rig, and the
                // write index wraps after nbDebugPoint points.
                Vector3 orientedTouchPosition = _position;
                orientedTouchPosition += m_myTransform.parent.position + 3 * m_myTransform.parent.forward;
                m_debugTouchLineRenderer.SetPosition(m_debugTouchIteration, orientedTouchPosition);
                ++m_debugTouchIteration;
                if (m_debugTouchIteration >= nbDebugPoint)
                {
                    m_debugTouchIteration %= nbDebugPoint;
                }
            }
            m_debugTouchLastPosition = _position;
        }
    }

    public void DropObject(GameObject _obj)
    {
        // External drop, honoured only for the held object and only when it is not a tool.
        if ((m_grabbedObject == _obj) && (!AIUtils.IsTool(m_grabbedObject)))
        {
            Rigidbody rb = m_grabbedObject.GetComponent<Rigidbody>();
            if (rb)
            {
                rb.velocity = m_lastSpeed;
            }
            DropItem(m_grabbedObject);
            GrabItem(m_oldTool);
        }
    }

    public void GrabObject(GameObject _obj)
    {
        usableItem uItem;
        // External grab: reports the item change for usable items and hides remote objects before
        // taking them.
        uItem = _obj.GetComponent<usableItem>();
        if (uItem)
        { // The only case where it should be !is for grabbing a remote.
            TrackingManager.Instance.SendEventItemChange(uItem.m_toolType, false);
        }
        // No remote on remote
        if (AIUtils.IsRemote(_obj))
        {
            _obj.SetActive(false);
        }

        DropItem(m_grabbedObject);
        GrabItem(_obj);
    }

    void GrabItem(GameObject _obj)
    {
        // no tool held yet (a toy let go first): the hand holds its remote, as when it starts
        if (!_obj)
        {
            _obj = gameObject;
        }
        if (_obj)
        {
            // The grab is announced both on the object's own event system and globally, before any
            // decision below about where the object ends up.
            GrabEvent grab = new GrabEvent(gameObject, _obj, true);
            GameplayEventSystem evSystem = _obj.GetComponent<GameplayEventSystem>();
            if (evSystem)
            {
                evSystem.SendEvent(grab);
            }
            EventManager.Instance.SendEvent(grab);
        }

        // With an empty chameleon gun held, a non-tool becomes the gun's munition instead of being
        // held. m_grabbedObject is left unchanged and the method returns.
        if (m_grabbedObject && AIUtils.IsTool(m_grabbedObject) && _obj && (!AIUtils.IsTool(_obj)))
        {
            // On donne le projectile au pistolet magique. (Fonction déportee)
            itemChameleonGun icg = m_grabbedObject.GetComponent<itemChameleonGun>();
            if (icg && (!icg.HasProjectile()) && (!AIUtils.IsTool(_obj)))
            {
                icg.GiveMunition(_obj, false);
                OnItemRaycastCollisionExit(_obj);
                return;
            }
        }

        if (_obj)
        {
            // Grab rotation comes from a GrabItem component's angles, or from a child tagged Pivot
            // on non-tools, or identity.
            GrabItem grabItem = _obj.GetComponent<GrabItem>();
            if (grabItem)
            {
                m_grabRotation = Quaternion.Euler(grabItem.m_angleGrabx, grabItem.m_angleGraby, grabItem.m_angleGrabz);
            }
            else
            {
                Transform tr = _obj.transform;
                m_grabRotation = Constant.Quaternion.identity;
                if (!AIUtils.IsTool(_obj))
                {
                    for (int i = 0; i < tr.childCount; i++)
                    {
                        if (tr.GetChild(i).CompareTag("Pivot"))
                        {
                            m_grabRotation = tr.GetChild(i).localRotation;
                            break;
                        }
                    }
                }
            }
        }

        // For non-remote items, the highlight is cleared and the grab ease restarts. Toys and
        // tools store their start pose relative to the hand, other objects their world position.
        if (!AIUtils.IsRemote(_obj))
        {
            SelectedObjectDisplayOff(ref m_selectedObject, ref m_shaderBackup);

            m_curGrabTime = m_grabTime;
            if (AIUtils.IsToy(_obj) || AIUtils.IsTool(_obj))
            {
                m_objectOriginPos = _obj.transform.position - m_myTransform.position;
                m_objectOriginPos = Quaternion.Inverse(m_myTransform.rotation) * m_objectOriginPos;
                m_objectOriginRot = Quaternion.Inverse(m_myTransform.rotation) * _obj.transform.rotation;
                if (AIUtils.IsTool(_obj) && (!AIUtils.IsChameleon(_obj)))
                {
                    showRemote(false, true);
                }
                else
                {
                    showRemote(false, false);
                }
            }
            else
            {
                m_objectOriginPos = _obj.transform.position;
                m_objectOriginRot = Quaternion.Inverse(m_myTransform.rotation) * _obj.transform.rotation;
                showRemote(false, false);
            }
            Vector3 vecOffset = _obj.transform.position - m_myTransform.position;
            m_distanceItem = Vector3.Dot(vecOffset, m_halfHandPivotTransform.forward);
            m_distanceItem = 0f;

        }
        else
        {
            // Grabbing a remote shows the remote model in scenes with tools. In the main menu it
            // also forces the line on.
            if (loadingManager.Instance.isSceneHasTools())
            {
                showRemote(true, true);
                if (loadingManager.Instance.isMainMenu())
                {
                    LineRendererShow(true);
                    m_alwaysShowGreenRayon = true;
                }
            }
        }
        // Made kinematic so physics does not fight the per-frame placement. DropItem turns it
        // back.
        Rigidbody grabbedRb = _obj.GetComponent<Rigidbody>();
        if (grabbedRb)
        {
            grabbedRb.isKinematic = true;
        }

        m_grabbedObject = _obj;
        if (_obj)
        {
            if (_obj != gameObject)
            {

                // The bare hand borrows the pliers extension's usableItem for grab permission and
                // line flags.
                m_grabbedUsableItem = _obj.GetComponent<usableItem>();
            }
            else
            {
                m_grabbedUsableItem = m_pliersExtension.GetComponent<usableItem>();
            }
        }
        else
        {
            m_grabbedUsableItem = null;
        }

        LineRendererConfigByTool();
        if (m_giveEvent != null && ((m_giveEvent.m_giveObject) == _obj))
        {
            m_giveEvent.mb_grabbed = true;
            m_giveEvent.m_grabber = gameObject;
            m_giveEvent = null;
        }

        // Reparented to the rig so the item follows rig moves between frames.
        m_grabbedObject.transform.parent = m_myParentTransform;

        if (AIUtils.IsTool(_obj))
        {
            GrabTool(_obj);
        }
        else if (AIUtils.IsToy(_obj))
        {
            // A toy's collider is off while held and re-enabled by DropItem.
            Collider col = _obj.GetComponent<Collider>();
            if (col)
            {
                col.enabled = false;
            }
        }
    }

    void DropItem(GameObject _obj)
    {
        // Callers follow each call here with GrabItem, since m_grabbedObject is not reset here.
        if (_obj)
        {
            if (_obj)
            {
                GrabEvent grab = new GrabEvent(gameObject, _obj, false);
                GameplayEventSystem evSystem = _obj.GetComponent<GameplayEventSystem>();
                if (evSystem)
                {
                    evSystem.SendEvent(grab);
                }
                EventManager.Instance.SendEvent(grab);
            }
            // Physics is handed back and the smoothed hand velocity applied. Non-remote objects
            // are detached from the rig.
            Rigidbody grabbedRb = _obj.GetComponent<Rigidbody>();
            if (grabbedRb)
            {
                grabbedRb.isKinematic = false;
            }

            Rigidbody rb = _obj.GetComponent<Rigidbody>();
            if (rb)
            {
                rb.velocity = m_lastSpeed;
            }
            if (!AIUtils.IsRemote(m_grabbedObject))
            {
                m_grabbedObject.transform.parent = null;
            }
        }
        // Tools are restored by DropTool, and toys get their collider back. Anything else is
        // offered to the armchair for capture.
        if (AIUtils.IsTool(_obj))
        {
            DropTool(_obj);
        }
        else if (AIUtils.IsToy(_obj))
        {
            Collider col = _obj.GetComponent<Collider>();
            if (col)
            {
                col.enabled = true;
            }
        }
        else
        {
            CaptureItem(_obj); // Capture l'item pour le mettre en mode muni
        }
    }

    /**
     * Return true if an item of type munition compatible with the current magical gun has
     * been captured. In this case, _obj is unset (must be grabbed by magical gun).
     */
    public bool CaptureItem(GameObject _obj)
    {
        // The armchair decides. If it returns a replacement, a held chameleon gun is kept while it
        // is passed to GrabItem, otherwise the current item is dropped first. True is returned on
        // capture even without a replacement.
        GameObject modifiedHandObject = null;
        if (m_armchair && m_armchair.CaptureItem(_obj, ref modifiedHandObject))
        {
            if (modifiedHandObject)
            {
                itemChameleonGun icg = m_grabbedObject.GetComponent<itemChameleonGun>();
                if (icg)
                {
                    GrabItem(modifiedHandObject);
                }
                else
                {
                    DropItem(m_grabbedObject);
                    GrabItem(modifiedHandObject);

                }
            }
            return true;

        }
        return false;

    }

    void DropTool(GameObject _obj)
    {

        // Undoes GrabTool's scaling. Example: with a rig scale of 0.5 the tool was halved on grab
        // and is doubled back here. It then returns to the pose saved at grab with its collider
        // on.
        if (!AIUtils.IsRemote(_obj))
        {
            m_grabbedObject.transform.localScale /= m_myParentTransform.localScale.x;
            _obj.transform.position = m_toolOldPosition;
            _obj.transform.rotation = m_toolOldOrientation;
            Collider collider = _obj.GetComponent<Collider>();
            collider.enabled = true;
            ToolShow(false);

        }

        if (m_controllerObject)
        {
            m_controllerObject.controllerRenderer.enabled = false;
        }
        if (m_ddTouch)
        {
            m_ddTouch.gameObject.SetActive(false);
        }
    }

    void GrabTool(GameObject _obj)
    {
        usableItem ui = _obj.GetComponent<usableItem>();
        // Picking up a locked tool unlocks it and notifies the inventory. In surgery mode, a
        // remote pickup also releases and hides the surgery plier and ends surgery pointing.
        if (ui != null && (!SaveData.IsToolUnlocked(ui.m_toolType)))
        {
            if (m_raycastToGrabPliersInSurgery && AIUtils.IsRemote(_obj))
            {
                Surgery.Instance.GrabPlier(false);
                Surgery.Instance.m_plier.SetActive(false);
                SelectedObjectDisplayOff(ref m_selectedObject, ref m_shaderBackup);
                m_raycastToGrabPliersInSurgery = false;
            }
            SaveData.UnlockTool(ui.m_toolType);
            inventoryChange();
        }

        // Non-remote tools are scaled by the rig's x scale, and the original pose is saved for
        // DropTool.
        if (!AIUtils.IsRemote(_obj))
        {

            m_grabbedObject.transform.localScale *= m_myParentTransform.localScale.x;
        }
        // Recorded as the tool to return to after throwing a non-tool.
        m_oldTool = _obj;
        m_toolOldPosition = _obj.transform.position;
        m_toolOldOrientation = _obj.transform.rotation;

        if (!AIUtils.IsRemote(_obj))
        {
            Collider collider = _obj.GetComponent<Collider>();
            collider.enabled = false;
        }

        if (m_RemoteUI)
        {
            OverrideTutoRemoteUI(ui);
        }
        ToolShow(true);
    }

    public void OverrideTutoRemoteUI(StringID _forceID)
    {
        // Only the first TextLocalizer tagged Tool is changed.
        var localizer = m_RemoteUI.GetComponentsInChildren<TextLocalizer>();
        foreach (var loc in localizer)
        {
            if (loc.gameObject.CompareTag("Tool"))
            {
                loc.ChangeText(_forceID);
                break;
            }
        }
    }
    void OverrideTutoRemoteUI(usableItem tool)
    {
        // Maps the tool type to its tutorial string. A null tool, the remote and unlisted types
        // keep the first ID.
        StringID tutoID = StringID.ID_75;
        if (tool != null)
        {
            switch (tool.m_toolType)
            {
                case InventoryTools.ToolRemote:
                    if (SaveData.IsToolUnlocked(InventoryTools.ToolRemote))
                    {
                        tutoID = StringID.ID_75;
                    }
                    break;
                case InventoryTools.ToolSuckerGun: tutoID = StringID.ID_76; break;
                case InventoryTools.ToolChameleon: tutoID = StringID.ID_77; break;
                case InventoryTools.ToolTeleporter: tutoID = StringID.ID_78; break;
                case InventoryTools.ToolShrinker: tutoID = StringID.ID_79; break;
            }
        }
        OverrideTutoRemoteUI(tutoID);
    }

    void OnGiantEventBroadcast(GameplayEvent _event)
    {
        GiantEvent events = _event as GiantEvent;
        if (events != null)
        {
            // A previous shrink's 0.44-unit rig lift is undone before the new size is applied.
            if (m_armchairPositionchanged)
            {
                m_armchairPositionchanged = false;
                m_myParentTransform.position -= new Vector3(0, 0.44f, 0);

            }
            // Giant: the near clip is set to 0.1 and the armchair is detached at the rig position,
            // keeping its rotation.
            if (events.m_giantSize == GiantEvent.shrinkSize.giant)
            {
                Camera.main.nearClipPlane = 0.1f;
                Quaternion rot = m_armchair.transform.rotation;
                m_armchair.transform.parent = null;
                m_armchair.transform.rotation = rot;
                m_armchair.transform.position = m_myParentTransform.position;

            }
            else
            {
                // Normal size: the near clip returns to 0.1 and the armchair reattaches after 0.2
                // s in ChangeToNormal.
                if (events.m_giantSize == GiantEvent.shrinkSize.none)
                {
                    Camera.main.nearClipPlane = 0.1f;
                    StartCoroutine(ChangeToNormal());

                }
                else
                {
                    // Other sizes: a closer near clip, the armchair detached in place, and the rig
                    // raised by 0.44 units, recorded so the next event lowers it.
                    Camera.main.nearClipPlane = 0.01f;
                    Quaternion rot = m_armchair.transform.rotation;
                    m_armchair.transform.parent = null;
                    m_armchair.transform.rotation = rot;
                    m_armchair.transform.position = m_myParentTransform.position;

                    m_armchairPositionchanged = true;
                    m_myParentTransform.position += new Vector3(0, 0.44f, 0);


                }
            }

        }
    }

    IEnumerator ChangeToNormal()
    {
        // Waits 0.2 s, then parents the armchair back to the rig at zero local pose.
        yield return Yielders.Get(0.2f);
        m_armchair.transform.parent = m_myParentTransform;
        m_armchair.transform.localPosition = Constant.Vector3.zero;
        m_armchair.transform.localRotation = Quaternion.identity;
    }

    IEnumerator activeArmchair(bool _active, float _delai)
    {
        // Sets the armchair's active state after the given delay, if it exists.
        yield return Yielders.Get(_delai);
        if (m_armchair)
        {
            m_armchair.SetActive(_active);
        }
    }

    IEnumerator beeingSmall()
    {
        // Activates the armchair after half a second, if it exists.
        yield return Yielders.Get(0.5f);
        if (m_armchair)
        {
            m_armchair.SetActive(true);
        }
    }

    public void itemSelectionSwap()
    {
        // Flips between item and other selection mode and notifies listeners.
        m_modeIsItemSelection = !m_modeIsItemSelection;
        if (OnInventoryChange != null)
            OnInventoryChange();
    }

    public void inventoryChange()
    {
        // Shows the pliers once the remote is unlocked and held, then notifies listeners.
        if (SaveData.IsToolUnlocked(InventoryTools.ToolRemote) && AIUtils.IsRemote(m_grabbedObject) && m_pliersExtension)
        {
            m_pliersExtension.SetActive(true);
        }
        if (OnInventoryChange != null)
            OnInventoryChange();
    }

    public GameObject GetPointedObject()
    {
        return m_pointedObject;
    }

    private void TryGrabItem()
    {
        // The chameleon gun stays in hand when the target is not a tool, so GrabItem can hand the
        // target to the gun as munition.
        if (!AIUtils.IsChameleon(m_grabbedObject) || AIUtils.IsTool(m_selectedObject))
            DropItem(m_grabbedObject);
        GrabItem(m_selectedObject);
    }

    public void EnableInventory(bool _set)
    {
        // Also enables or disables the armchair's slots to match.
        m_inventoryEnable = _set;
        if (m_armchair)
        {
            m_armchair.EnableStanag(_set);
        }
    }

    bool isPlayerShrinked()
    {
        // True for any size other than none, giant included.
        if (m_playerShrinkSize != GiantEvent.shrinkSize.none)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public MeshRenderer getChairRenderer()
    {
        // Spawns lazily, so callers may use the chair before Start runs. It still depends on
        // m_armchairRef being set.
        if (!m_armchair)
        {
            SpawnArmchair();
        }
        return m_armchair.getChairRenderer();
    }

    public Armchair getArmchair()
    {
        if (!m_armchair)
        {
            SpawnArmchair();
        }
        return m_armchair;
    }
}
