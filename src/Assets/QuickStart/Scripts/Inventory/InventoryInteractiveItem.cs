/*
 * Each instance is one slot of the inventory carousel, showing a tool to equip in item-selection
 * mode or a level to load in map mode. GVRHalfHand's open, change and close events drive it:
 * opening resets the selection and "new map" flags and then refreshes the look, change swaps mesh,
 * material and labels for the current mode, and close hides the slot's parent after a short pause.
 * Gaze events from VRInteractiveItem enlarge the slot on hover and equip the tool or start the
 * scene load on click.
 */
using UnityEngine;
using System.Collections;
using VRStandardAssets.Utils;
using UnityEngine.Events;

public class InventoryInteractiveItem : MonoBehaviour
{
    public InventoryItem m_inventoryItem;
    /// <summary>
    /// Cached from the mesh filter in Start, so item mode can restore the tool look after map mode
    /// has swapped in another mesh.
    /// </summary>
    private Mesh m_itemAvailable;
    /// <summary>
    /// Cached in Start for the same reason, because map mode replaces the renderer's material with
    /// m_mapMaterial.
    /// </summary>
    private Material m_itemMaterial;
    public Mesh m_locked;

    public Mesh m_mapAvailable;
    public Mesh m_mapLocked;
    public Material m_mapMaterial;
    public Transform m_selectedUI;
    public Transform m_screenHolderUI;
    public Transform m_newUI;
    [System.NonSerialized]
    private bool m_itemIsSelected;
    public tutorialID m_loadMapTuto = 0;
    [System.NonSerialized]
    public bool m_mapIsNew = false;
    [System.NonSerialized]
    public bool m_mapNewIsDisplayed = false;
    private bool m_itemIsLocked = false;

    [SerializeField]
    private Armchair m_chair;

    /// <summary>
    /// Static, so every slot shares them. onSelect shifts the target into m_curLevel, and LoadScene
    /// compares m_previousLevel with the target so the tutorial is skipped when the same level is
    /// loaded again.
    /// </summary>
    public static Levels m_previousLevel = Levels.Count;
    public static Levels m_curLevel = Levels.Count;
    public Levels m_levelToLoad;

    [HideInInspector]
    [SerializeField]
    private GameObject m_levelName;

    [SerializeField]
    [HideInInspector]
    private string m_sceneToLoadStr;

    [HideInInspector]
    [SerializeField]
    private MeshFilter m_meshFilter;

    [HideInInspector]
    [SerializeField]
    private MeshRenderer m_meshRenderer;

    [HideInInspector]
    [SerializeField]
    private Collider m_collider;
    private Coroutine m_hidingCoroutine;

    /// <summary>
    /// Scale before the last hover began. It stays zero until the first hover, which Update treats
    /// as "not enlarged".
    /// </summary>
    private Vector3 m_scale = Constant.Vector3.zero;
    /// <summary>
    /// Static guard shared by all slots, so only one scene load can be in progress at a time.
    /// </summary>
    public static bool m_loadRequested = false;

    // Use this for initialization
    void Start()
    {
        VRInteractiveItem vrInteractiveItem = GetComponent<VRInteractiveItem>();

        if (vrInteractiveItem)
        {
            vrInteractiveItem.OnClick += onSelect;
            vrInteractiveItem.OnOver += onOver;
            vrInteractiveItem.OnOut += onOut;
        }

        m_itemAvailable = m_meshFilter.mesh;

        m_itemMaterial = m_meshRenderer.material;

        // Hides the slot's parent 0.4 s after start unless ActionOnInventoryOpen stops this
        // coroutine first.
        m_hidingCoroutine = StartCoroutine(hideAfterPause());

        ActionOnInventoryChange();
     
        m_levelName.SetActive(false);

        // Subscribed after the first refresh. The slot's look depends on these events, so a
        // missing subscription leaves it stale when the mode changes.
        GVRHalfHand.Instance.OnInventoryClose += ActionOnInventoryClose;
        GVRHalfHand.Instance.OnInventoryOpen += ActionOnInventoryOpen;
        GVRHalfHand.Instance.OnInventoryChange += ActionOnInventoryChange;

    }

    public void Update()
    {
        if (m_itemIsSelected)
        {
            m_selectedUI.position = transform.position; 
            m_selectedUI.rotation = transform.rotation;

            m_selectedUI.localScale = m_screenHolderUI.localScale;
        }

        if (m_mapNewIsDisplayed)
        {
            // The badge only follows the slot when it is not enlarged. For example, with m_scale 1
            // and a hovered localScale of 1.1, the difference is about 0.01 in sqrMagnitude, so
            // the badge keeps the 1.1 scale that onOver gave it. After onOut restores the scale it
            // snaps back to the holder's scale.
            if ((m_scale - transform.localScale).sqrMagnitude < 0.001f || m_scale.sqrMagnitude < 0.001f)
            {
                m_newUI.position = transform.position;
                m_newUI.rotation = transform.rotation;

                m_newUI.localScale = m_screenHolderUI.localScale;
            }
        }
    }

    private void onOver()
    {
        // Saves the scale before enlarging so onOut can restore it exactly. With 1 stored, the
        // slot becomes 1.1 and returns to 1.
        m_scale = transform.localScale;

        // The slot already marked as the equipped tool does not grow in item-selection mode. In
        // map mode every slot grows.
        if ( ! m_itemIsSelected || ! GVRHalfHand.Instance.m_modeIsItemSelection )
        {
            transform.localScale *= 1.1f;
            if (m_mapNewIsDisplayed)
            {
                m_newUI.localScale *= 1.1f;
            }
        }
        
        AkSoundEngine.PostEvent(m_chair.m_wwiseChairSelectID, gameObject);
    }

    private void onOut()
    {
        transform.localScale = m_scale;
    }

    private void onSelect()
    {
        if (GVRHalfHand.Instance.m_modeIsItemSelection)
        {
            if ( ! m_itemIsLocked )
            {
                AkSoundEngine.PostEvent(m_chair.m_wwiseChairValidateID, gameObject);
            
                // Fetches or creates the tool instance from InventoryManager by tool type before
                // handing it to the hand.
                var _item = InventoryManager.Instance.getItem(m_inventoryItem.m_InventoryTool);

                GVRHalfHand.Instance.ChangeTool(_item);
                TrackingManager.Instance.SendEventItemChange(m_inventoryItem.m_InventoryTool, true);

                GVRHalfHand.Instance.HandleInventoryClose(false,true);
            }
            else
            {
                AkSoundEngine.PostEvent(m_chair.m_wwiseChairWrongID, gameObject);
            }
        }
        else
        {
            if (SaveData.IsLevelUnlocked(m_levelToLoad))
            {
                m_previousLevel = m_curLevel;
                m_curLevel = m_levelToLoad;

                AkSoundEngine.PostEvent(m_chair.m_wwiseChairValidateID, gameObject);

                // Run on loadingManager rather than on this component, because hideAfterPause
                // deactivates this slot's parent after the inventory closes. In Unity that would
                // stop a coroutine owned by this object.
                loadingManager.Instance.StartCoroutine(LoadScene(m_sceneToLoadStr, m_loadMapTuto));

                GVRHalfHand.Instance.HandleInventoryClose(false,true);
            }
            else
            {
                // A locked Lab gets its own tutorial. Otherwise a tutorial plays only while
                // LaboSequencer.s_levelsLocked is set. Either tutorial is skipped if it is already
                // playing, and the wrong-choice sound plays in every locked case.
                if (m_levelToLoad == Levels.Lab && AIUtils.m_tutoPlaying != tutorialID.Tuto_Cave_GEN_66)
                {
                    loadingManager.Instance.StartCoroutine(AIUtils.PlayTutorial(tutorialID.Tuto_Cave_GEN_66, 0f));
                }
                else if (LaboSequencer.s_levelsLocked && AIUtils.m_tutoPlaying != tutorialID.Tuto_Lab04_GEN_109)
                {
                    loadingManager.Instance.StartCoroutine(AIUtils.PlayTutorial(tutorialID.Tuto_Lab04_GEN_109, 0f));
                }

                AkSoundEngine.PostEvent(m_chair.m_wwiseChairWrongID, gameObject);
            }
        }
    }

    IEnumerator LoadScene(string _sceneToLoadStr, tutorialID _tutoID = 0)
    {
        if(m_loadRequested)
            yield break;
        m_loadRequested = true;

        // Clears the saved "new map" flag only if this slot actually showed the badge.
        if(m_mapIsNew && m_mapNewIsDisplayed)
        {
            SaveData.SetNewMapUnlocked(false);
        }

        // The tutorial plays only when one is set, no world is saved, and the target differs from
        // the previous level. It first waits for any playing audio, then waits for the whole
        // tutorial before loading.
        if( _tutoID != 0 && ! SaveData.IsWorldSaved() && m_previousLevel != m_levelToLoad )
        {
            while( AIUtils.IsAudioPlaying() )
                yield return null;

            yield return loadingManager.Instance.StartCoroutine(AIUtils.PlayTutorial( _tutoID, 0f ));
        }

		loadingManager.Instance.LoadScene(_sceneToLoadStr, false);

        // Reset after LoadScene is called, so later clicks can load again.
        m_loadRequested = false;
    }


    public void ActionOnInventoryClose()
    {
        // StartCoroutine is only called while the object is active in the hierarchy.
        if (gameObject.activeInHierarchy)
        {
            m_hidingCoroutine = StartCoroutine(hideAfterPause());
        }
    }

    IEnumerator hideAfterPause()
    {
        yield return Yielders.Get(0.4f);

        // Hides the whole carousel row holding this slot, then the selection marker and the badge
        // with its first child.
        transform.parent.gameObject.SetActive(false);

        if (m_selectedUI)
        {
            m_selectedUI.gameObject.SetActive(false);
        }

        if (m_newUI)
        {
            m_newUI.gameObject.SetActive(false);
            m_newUI.GetChild(0).gameObject.SetActive(false);
        }
    }

    public void ActionOnInventoryChange()
    {
        // Returns early while inactive. ActionOnInventoryOpen activates the parent before calling
        // this, so a refresh on open still applies.
        if(!gameObject.activeInHierarchy)
            return;

        // Three looks: tool mode, map mode for slots with a map mesh, and hidden for slots that
        // have no map when map mode is on.
        if (GVRHalfHand.Instance.m_modeIsItemSelection)
        {
            if ( m_itemIsSelected && m_selectedUI )
            {
                m_selectedUI.gameObject.SetActive(true);
            }

            if ( m_newUI && m_mapNewIsDisplayed )
            {
                m_newUI.gameObject.SetActive(false);
                m_newUI.GetChild(0).gameObject.SetActive(false);
            }

            m_levelName.SetActive(false);

            m_meshRenderer.enabled = true;
            m_collider.enabled = true;

            m_meshRenderer.material = m_itemMaterial;

            if (m_meshFilter)
            {
                // The locked state is re-read on each refresh, so a tool unlocked in the save
                // shows its real mesh on the next change. onSelect uses the same flag to refuse
                // locked tools.
                m_itemIsLocked = InventoryManager.Instance.isItemLocked(m_inventoryItem.m_InventoryTool);
                if (m_itemIsLocked)
                {
                    m_meshFilter.mesh = m_locked;
                }
                else
                {
                    m_meshFilter.mesh = m_itemAvailable;
                }
            }
        }
        else if (m_mapAvailable)
        {
            if ( m_itemIsSelected && m_selectedUI )
            {
                m_selectedUI.gameObject.SetActive(false);
            }

            m_levelName.SetActive(true);

            m_meshRenderer.enabled = true;
            m_collider.enabled = true;

            m_meshRenderer.material = m_mapMaterial;

            bool _levelIsUnlocked = SaveData.IsLevelUnlocked(m_levelToLoad);

            // Only one side of the Lab split is shown. Inside the "Labo" scene the Lab slot is
            // emptied and made unclickable, and outside it every non-Lab slot is emptied. Only the
            // remaining slots reach the unlocked or locked look below.
            if(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Labo" && m_levelToLoad == Levels.Lab)
            {
                m_meshFilter.mesh = null;
                m_collider.enabled = false;
                m_levelName.SetActive(false);
            }
            else if(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "Labo" && m_levelToLoad != Levels.Lab)
            {
                m_meshFilter.mesh = null;
                m_collider.enabled = false;
                m_levelName.SetActive(false);
            }
            else if (_levelIsUnlocked) //Now select my planet
            {
                if (m_mapAvailable)
                {
                    m_meshFilter.mesh = m_mapAvailable;
                }

                if (m_mapIsNew && m_newUI)
                {
                    m_newUI.gameObject.SetActive(true);
                    m_newUI.GetChild(0).gameObject.SetActive(true);
                    m_mapNewIsDisplayed = true;
                }
            }
            else 
            {
                if(m_mapLocked)
                {
                    m_meshFilter.mesh = m_mapLocked;
                    m_levelName.SetActive(false);
                }
            }
        }
        else
        {
            m_meshRenderer.enabled = false;
            m_collider.enabled = false;
            m_meshFilter.mesh = null;

            if (m_newUI && m_mapNewIsDisplayed )
            {
                m_newUI.gameObject.SetActive(false);
                m_newUI.GetChild(0).gameObject.SetActive(false);
            }

            if (m_itemIsSelected && m_selectedUI)
                m_selectedUI.gameObject.SetActive(false);
        }
    }

    public void ActionOnInventoryOpen()
    {
        // Sets the badge flag before ActionOnInventoryChange runs at the end, because that refresh
        // reads m_mapIsNew to decide whether to show the badge.
        if (SaveData.IsNewMapUnlocked() && SaveData.GetNewMapUnlocked() == m_levelToLoad)
        {
            m_mapIsNew = true;
        }
        else
        {
            m_mapIsNew = false;
        }

        // Cancels a pending hide from an earlier close, so reopening within 0.4 s does not hide
        // the row again.
        if (m_hidingCoroutine != null)
            StopCoroutine(m_hidingCoroutine);

        m_itemIsSelected = false;

        m_meshRenderer.enabled = true;
        transform.parent.gameObject.SetActive(true);

        GameObject curTool = GVRHalfHand.Instance.m_grabbedObject;

        // If the grabbed object is not a tool, the previously held tool decides which slot is
        // marked.
        if (!AIUtils.IsTool(GVRHalfHand.Instance.m_grabbedObject))
        {
            curTool = GVRHalfHand.Instance.m_oldTool;
        }

        usableItem _item = curTool.GetComponent<usableItem>();

        // Marks this slot when the current tool's type matches it, or when it is the default slot
        // and the "tool" is the hand object itself. m_itemIsSelected stays false if no marker is
        // assigned.
        if (
                (_item && _item.m_toolType == m_inventoryItem.m_InventoryTool) ||
                ((m_inventoryItem.m_InventoryTool == InventoryTools.T_default) && 
                 (curTool == GVRHalfHand.Instance.gameObject))
            )
        {
            if (m_selectedUI)
            {
                m_selectedUI.gameObject.SetActive(true);
                m_selectedUI.position = transform.position;
                m_itemIsSelected = true;
            }
        }

        ActionOnInventoryChange();
    }
}
