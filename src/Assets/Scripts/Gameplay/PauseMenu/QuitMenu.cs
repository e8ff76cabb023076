/*
 * Shows a quit menu in VR, using the same camera takeover as the pause menu. It stops time, places
 * the menu root at the camera rig, copies the quit camera's culling mask, background and clip
 * planes onto the main camera, shows the items and points the remote laser at the UI layer.
 * quitMenuCB toggles between turnOn and turnOff. Resume restores the saved camera values, time
 * scale and laser layer, then clears m_quitMenuDisplayed. ExitGame quits the application.
 */
using UnityEngine;
using VRStandardAssets.Utils;

public class QuitMenu : MonoBehaviour
{

    public static QuitMenu Instance;

    public Camera m_quitMenuCamera;
    public Transform m_quit;
    public LayerMask m_uiLayer;

    [System.NonSerialized]
    public bool                 m_quitMenuDisplayed;

    [SerializeField]
    private MenuItemBase[] m_items;

    [SerializeField]
    private GameObject[] m_object;

    [SerializeField][HideInInspector]
    private uint m_pauseOnID;

    [SerializeField][HideInInspector]
    private uint m_pauseOffID;

    private Vector3 m_parentScale;
    private LayerMask m_mainCamLayer;
    private Color m_mainColor;
    private float m_mainClippingNear;
    private float m_mainClippingFar;
    private Camera m_mainCamera;
    private Transform m_mainCameraTr;
    /// <summary>
    /// Holds the real time of the last accepted toggle. Real time is used because timeScale is 0
    /// while the menu is open.
    /// </summary>
    private float m_lastTrigger;

    private void Awake()
    {
        Instance = this;
    }

    public void quitMenuCB()
    {
        // For example, a second call 0.05 s after an accepted one returns at once and changes
        // nothing.
        if (Time.realtimeSinceStartup - m_lastTrigger < .1f)
            return;
        m_lastTrigger = Time.realtimeSinceStartup;
        if (!m_quitMenuDisplayed)
        {
            turnOn();
        }
        else
        {
            turnOff();
        }
    }

    private void turnOn()
    {
        if (!m_quitMenuDisplayed)
        {
            m_quitMenuDisplayed = true;
            quitGameMenu();
        }
    }

    /// <summary>
    /// turnOff does not check m_quitMenuDisplayed. Resume reads the camera saved by quitGameMenu,
    /// so the menu must have been opened first.
    /// </summary>
    public void turnOff()
    {
        Resume();
    }

    private void quitGameMenu()
    {
        m_mainCamera = Camera.main;
        m_mainCameraTr = m_mainCamera.transform;

        // The sound pause is posted with no guard flag; it is paired only by the post in Resume.
        AkSoundEngine.PostEvent(m_pauseOnID, gameObject);

        // Pause during 1 frame before getting the position & orientation so the pause camera won't be displaced
        Time.timeScale = 0f;
        m_quit.position = m_mainCameraTr.parent.position;
        m_quit.rotation = m_mainCameraTr.parent.rotation;
        // The rig scale is saved, then forced to one so the menu appears at normal size. Resume
        // puts the saved scale back.
        m_parentScale = m_mainCameraTr.parent.localScale;

        // Backup current cam settings
        m_mainCamLayer = m_mainCamera.cullingMask;
        m_mainColor = m_mainCamera.backgroundColor;
        m_mainClippingNear = m_mainCamera.nearClipPlane;
        m_mainClippingFar = m_mainCamera.farClipPlane;

        // Setup cam
        m_mainCameraTr.parent.localScale = Constant.Vector3.one;
        m_mainCamera.cullingMask = m_quitMenuCamera.cullingMask;
        m_mainCamera.backgroundColor = m_quitMenuCamera.backgroundColor;
        m_mainCamera.nearClipPlane = m_quitMenuCamera.nearClipPlane;
        m_mainCamera.farClipPlane = m_quitMenuCamera.farClipPlane;

        // Display pause buttons
        foreach (var i in m_items)
        {
            // Items flagged m_hideInRelease stay hidden here, but Resume deactivates every item.
            if (!i.m_hideInRelease)
            {
                i.gameObject.SetActive(true);
                i.ResetMaterial();
            }
        }

        foreach (var i in m_object)
            i.SetActive(true);

        Debug.Log("***********************");
        Debug.Log(" Quit Menu change Layer");
        Debug.Log("***********************");

        // Change remote laser layer mask
        RaycastManager.Instance.m_remoteExclusionLayerOverride = m_uiLayer;
        GVRHalfHand.Instance.HandlePause(gameObject.layer);
    }

    private void Resume()
    {
        // Each Resume posts the unpause event once, matching the single post made when the menu
        // opened.
        AkSoundEngine.PostEvent(m_pauseOffID, gameObject);

        // Set time scale = 1f before disabling the pausemenu, or Missed Update will fuck everything
        Time.timeScale = 1f;

        // Reset cam settings
        m_mainCameraTr.parent.localScale = m_parentScale;
        m_mainCamera.cullingMask = m_mainCamLayer;
        m_mainCamera.backgroundColor = m_mainColor;
        m_mainCamera.nearClipPlane = m_mainClippingNear;
        m_mainCamera.farClipPlane = m_mainClippingFar;

        // Disable pause buttons
        foreach (var i in m_items)
        {
            i.gameObject.SetActive(false);
            i.ResetMaterial();
        }

        foreach (var i in m_object)
            i.SetActive(false);

        // Change remote laser layer mask
        RaycastManager.Instance.ResetRemoteLayer();
        GVRHalfHand.Instance.QuitPause();
        // Cleared last, so the next quitMenuCB opens the menu again.
        m_quitMenuDisplayed = false;
    }

    public void ExitGame()
    {
        Application.Quit();
    }
}
