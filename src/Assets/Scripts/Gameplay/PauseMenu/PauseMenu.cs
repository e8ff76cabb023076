/*
 * Pauses and resumes the game in VR by turning the main camera into the pause view. Pause stops
 * time and places the pause root at the camera rig. It saves the main camera's culling mask,
 * background, clip planes and rig scale, copies the pause camera's values over them, shows the
 * menu objects and switches the remote laser to the UI layer. Resume restores all of this. The
 * cancel button toggles through PauseMechanism, and pauseIfNotPaused only enters pause. pauseWise
 * and unPauseWise keep the sound pause and unpause events paired through m_wisePause.
 */
using UnityEngine;
using VRStandardAssets.Utils;

public class PauseMenu : MonoBehaviour
{
    /// <summary>
    /// Awake sets this to the most recently awakened instance, and other code reaches the menu
    /// through it.
    /// </summary>
    public static PauseMenu Instance;
    public Camera           m_pauseCamera;
    public Transform        m_pause;
    public LayerMask        m_uiLayer;

    [System.NonSerialized]
    public bool             m_paused;

    [SerializeField] private MenuItemBase[] m_items;
    [SerializeField] private GameObject[]   m_object;
    [SerializeField][HideInInspector]   private uint  m_pauseOnID;
    [SerializeField][HideInInspector]   private uint  m_pauseOffID;
    [SerializeField][HideInInspector]   public uint  m_pauseMovieOnID;
	[SerializeField][HideInInspector]   public uint  m_pauseMovieOffID;

    private Vector3         m_parentScale;
    private LayerMask       m_mainCamLayer;
    private Color           m_mainColor;
    private float           m_mainClippingNear;
    private float           m_mainClippingFar;
    private Camera          m_mainCamera;
    private Transform       m_mainCameraTr;
    private GVRSample.TexturePlayer m_videoPlayer;
    /// <summary>
    /// True while the sound pause event is in effect. It stops a second pause or unpause event from
    /// being posted.
    /// </summary>
    private bool            m_wisePause;

    public event System.Action OnPause;

    private void Awake()
    {
        Instance = this;
        VRInput.Instance.OnCancelUp += PauseCB;
    }

    public void pauseIfNotPaused()
    {
		Debug.Log(" Pause Asked");
		
        // The sound pause is posted even when pausing is not allowed or the game is already
        // paused.
        pauseWise();
        if (!loadingManager.Instance.isPauseAllowed())
            return;
        if (!m_paused)
        {
            Debug.Log(" Pause Done");
          
            m_paused = true;
            if (OnPause != null)
            {
                OnPause();
            }
            Pause();
        }
    }

    public bool isPaused()
    {
        return m_paused;
    }

    public void PauseMechanism(bool _regularPauseFlow)
    {
		Debug.Log(" Pause Mechanism:");
		
        // When pausing is not allowed, this only forces the unpaused state and restores time scale
        // 1 if it was 0. Cameras, menu objects and sound are left as they are.
        if (!loadingManager.Instance.isPauseAllowed())
        {
            if (m_paused && Time.timeScale == 0f)
                Time.timeScale = 1f;
			Debug.Log(" Pause Not Allowed partial Resume");
            m_paused = false;
            return;
        }

        m_paused = !m_paused;

        // OnPause fires for both pause and resume, after m_paused flips but before Pause or Resume
        // runs.
        if (OnPause != null)
        {
            OnPause();
        }

        // Detect if game is paused or not
        if (m_paused)
		{
			Debug.Log(" Pause:");
			
            Pause();
        }else
		{
			Debug.Log(" Resume regular" + _regularPauseFlow);
			
            // _regularPauseFlow decides whether the video player is unpaused; the cancel button
            // passes true.
            Resume(_regularPauseFlow);
        }
    }
    
    private void PauseCB()
    {
        PauseMechanism(true);
    }

    private void Pause()
    {
        // When the pause menu pops up, update cameras and position
        m_mainCamera = Camera.main;
        m_mainCameraTr = m_mainCamera.transform;

        videoPause();
        pauseWise();
        // Pause during 1 frame before getting the position & orientation so the pause camera won't be displaced
        Time.timeScale = 0f;
        m_pause.position = m_mainCameraTr.parent.position;
        m_pause.rotation = m_mainCameraTr.parent.rotation;
        // The rig scale is saved, then forced to one below so the menu appears at normal size.
        // Resume puts the saved scale back.
        m_parentScale = m_mainCameraTr.parent.localScale;

        // Backup current cam settings
        m_mainCamLayer = m_mainCamera.cullingMask;
        m_mainColor = m_mainCamera.backgroundColor;
        m_mainClippingNear = m_mainCamera.nearClipPlane;
        m_mainClippingFar = m_mainCamera.farClipPlane;

        // Setup cam
        m_mainCameraTr.parent.localScale = Constant.Vector3.one;
        m_mainCamera.cullingMask = m_pauseCamera.cullingMask;
        m_mainCamera.backgroundColor = m_pauseCamera.backgroundColor;
        m_mainCamera.nearClipPlane = m_pauseCamera.nearClipPlane;
        m_mainCamera.farClipPlane = m_pauseCamera.farClipPlane;

        // Display pause buttons
        foreach (var i in m_items)
        {
            // Items flagged m_hideInRelease stay hidden while paused, but Resume deactivates every
            // item.
            if (!i.m_hideInRelease)
            {
                i.gameObject.SetActive(true);
                i.ResetMaterial();
            }
        }

        foreach (var i in m_object)
            i.SetActive(true);

		Debug.Log(" Pause change Layer");
		
        // Change remote laser layer mask
        RaycastManager.Instance.m_remoteExclusionLayerOverride = m_uiLayer;
        // HandlePause receives this menu's own layer.
        GVRHalfHand.Instance.HandlePause(gameObject.layer);
    }

    private void Resume(bool _regularPauseFlow)
    {

        unPauseWise();
        // Set time scale = 1f before disabling the pausemenu, or Missed Update will fuck everything
        Time.timeScale = 1f;

        // Reset cam settings
        if (m_mainCameraTr != null)
        {
            m_mainCameraTr.parent.localScale = m_parentScale;
            m_mainCamera.cullingMask = m_mainCamLayer;
            m_mainCamera.backgroundColor = m_mainColor;
            m_mainCamera.nearClipPlane = m_mainClippingNear;
            m_mainCamera.farClipPlane = m_mainClippingFar;
        }

        // Disable pause buttons
        foreach (var i in m_items)
        {
            i.gameObject.SetActive(false);
            i.ResetMaterial();
        }

        foreach (var i in m_object)
        {
            i.SetActive(false);
        }

		Debug.Log(" Pause : Resume change Layer");
		
        // Change remote laser layer mask
        RaycastManager.Instance.ResetRemoteLayer();

        if (GVRHalfHand.Instance)
            GVRHalfHand.Instance.QuitPause();
        // The video is paused on every Pause but unpaused only when the regular flow is passed in.
        if (_regularPauseFlow)
            videoUnpause();
    }

    private void videoUnpause()
    {
        AIUtils.UnPauseCurrentVideoPlayer();
    }

    private void videoPause()
    {
        AIUtils.PauseCurrentVideoPlayer();
    }

    public void pauseWise()
    {
        // Repeated calls post the pause event only once until unPauseWise runs.
        if (!m_wisePause)
        {
            AkSoundEngine.PostEvent(m_pauseOnID, gameObject);
            m_wisePause = true;
        }
    }
    public void unPauseWise()
    {
        if (m_wisePause)
        {
            AkSoundEngine.PostEvent(m_pauseOffID, gameObject);
            m_wisePause = false;
        }
    }
}
