/*
 * Casts two rays every frame, one along the camera's forward and one from a remote transform, and
 * keeps for each ray the interactive item it currently points at. When the pointed item changes,
 * it calls Over on the new item and Out on the old one, feeds the hit to the reticle for the
 * chosen source, and raises an event with the hit. VRInput button events are forwarded to both
 * current items. VRInput.Instance must exist when OnEnable subscribes.
 */
using UnityEngine;
using VRStandardAssets.Utils;
using System;

public class RaycastManager : MonoBehaviour {

	#region singleton
	static RaycastManager m_instance;

	public static RaycastManager Instance
	{
		get 
		{ 
			return m_instance; 
		}
	}
	#endregion

	#region events
	/// <summary>
	/// Raised every frame that the camera ray is enabled, hit or miss.
	/// </summary>
	public event Action<RaycastHit> OnCameraRaycasthit;
	/// <summary>
	/// Raised every frame that the remote ray is enabled, hit or miss.
	/// </summary>
	public event Action<RaycastHit> OnRemoteRaycasthit;
	#endregion

	#region settings

	/// <summary>
	/// Source a VRInteractiveItem answers to; a ray ignores items tagged for the other source.
	/// </summary>
	public enum RaycastInput
	{
		Remote,
		Camera
	}

	#endregion settings


	#region public & private attributes
	
	public Transform m_remoteTransform;
	/// <summary>
	/// Layers the remote ray skips, because the raycast uses this mask's complement.
	/// </summary>
	public LayerMask m_remoteExclusionLayer;

	[SerializeField] private Transform m_cameraTransform;
	public LayerMask m_cameraExclusionLayer;

    /// <summary>
    /// When set, replaces m_remoteTransform as the remote ray's origin; ResetRemoteTransform clears
    /// it.
    /// </summary>
    [NonSerialized]
    public Transform m_remoteTransformOverride;

    /// <summary>
    /// Mask used by the remote ray and by GetForwardRaycast; Awake and ResetRemoteLayer copy the
    /// base mask into it.
    /// </summary>
    [NonSerialized]
    public LayerMask m_remoteExclusionLayerOverride;


    public ReticleDisplay m_reticleDisplay;
    /// <summary>
    /// Which ray's hits are passed to the reticle.
    /// </summary>
    public RaycastInput m_reticleInput;

	/// <summary>
	/// Gates reticle updates as well as the reticle's visibility.
	/// </summary>
	private bool mb_reticleDisplayed = true;

	[NonSerialized]
	public bool mb_cameraRaycastEnabled = true;
	[NonSerialized]
	public bool mb_remoteRaycastEnabled = true;

	/// <summary>
	/// The last and current pairs let each update detect a change of target; after an update that
	/// hits, each pair holds the same item.
	/// </summary>
	VRInteractiveItem m_lastCameraInteractiveItem;
	VRInteractiveItem m_currentCameraInteractiveItem;
	VRInteractiveItem m_lastRemoteInteractiveItem;
	VRInteractiveItem m_currentRemoteInteractiveItem;

	RaycastHit m_remoteRaycastHit;
	RaycastHit m_cameraRaycastHit;

	VRInput m_VrInput;

	/// <summary>
	/// Maximum ray distance, in world units, for every cast here.
	/// </summary>
	float m_raycastLenght = 50.0f;
	#endregion publics

	#region public methods

	public VRInteractiveItem GetCameraLastInteractiveItem()
	{
		return m_lastCameraInteractiveItem;
	}

	public VRInteractiveItem GetRemoteLastInteractiveItem()
	{
		return m_lastRemoteInteractiveItem;
	}

   public VRInteractiveItem GetCameraCurrentInteractiveItem()
   {
		return m_currentCameraInteractiveItem;
   }

   public VRInteractiveItem GetRemoteCurrentInteractiveItem()
   {
		 return m_currentRemoteInteractiveItem;
	}

    public RaycastHit GetCameraRaycastHit()
    {
        return m_cameraRaycastHit;
    }

    public RaycastHit GetRemoteRaycastHit()
    {
        return m_remoteRaycastHit;
    }

    public void ResetRemoteTransform()
    {
        m_remoteTransformOverride = null;
    }

    public void ResetRemoteLayer()
    {
        m_remoteExclusionLayerOverride = m_remoteExclusionLayer;
    }

	public void ShowReticuleDisplay(bool _show)
	{
		mb_reticleDisplayed = _show;
		m_reticleDisplay.gameObject.SetActive(_show);
	}
	#endregion publics



	#region Unity callbacks

	void Awake ()
	{
		m_instance = this;
        m_remoteExclusionLayerOverride = m_remoteExclusionLayer;

    }

	private void OnEnable()
	{
		// The VRInput is cached so that OnDisable unsubscribes from the same object.
		m_VrInput = VRInput.Instance;
		m_VrInput.OnClick += HandleClick;
		m_VrInput.OnDoubleClick += HandleDoubleClick;
		m_VrInput.OnUp += HandleUp;
		m_VrInput.OnDown += HandleDown;
		m_VrInput.OnTouch += HandleTouch;
		m_VrInput.OnRelease += HandleRelease;
    }

    private void OnDisable()
	{
		m_VrInput.OnClick -= HandleClick;
		m_VrInput.OnDoubleClick -= HandleDoubleClick;
		m_VrInput.OnUp -= HandleUp;
		m_VrInput.OnDown -= HandleDown;
		m_VrInput.OnTouch -= HandleTouch;
		m_VrInput.OnRelease -= HandleRelease;
	}

	private void Update()
	{
		UpdateCameraRaycast();
		UpdateRemoteRaycast();
	}

	#endregion callbacks


	#region Raycast update methods
	void UpdateCameraRaycast()
	{
		if(!mb_cameraRaycastEnabled)
			return;

		// Create a ray that points forwards from the camera.
		Ray ray = new Ray(m_cameraTransform.position, m_cameraTransform.forward);
		
		// Do the raycast forweards to see if we hit an interactive item
		if (Physics.Raycast(ray, out m_cameraRaycastHit, m_raycastLenght, ~m_cameraExclusionLayer))
		{
			m_currentCameraInteractiveItem = m_cameraRaycastHit.collider.GetComponent<VRInteractiveItem>();
			// An item bound to the remote source counts as no item for the camera ray.
			if(m_currentCameraInteractiveItem && m_currentCameraInteractiveItem.m_raycastInput != RaycastInput.Camera)
			{
				m_currentCameraInteractiveItem = null;
			}

			// If we hit an interactive item and it's not the same as the last interactive item, then call Over
			if (m_currentCameraInteractiveItem && m_currentCameraInteractiveItem != m_lastCameraInteractiveItem)
				m_currentCameraInteractiveItem.Over();

			// Deactive the last interactive item 
			if (m_lastCameraInteractiveItem && m_currentCameraInteractiveItem != m_lastCameraInteractiveItem)
				m_lastCameraInteractiveItem.Out();

            // Fill in w/ the new information from this frame
            m_lastCameraInteractiveItem = m_currentCameraInteractiveItem;
			// The hit goes to the reticle only when it is shown and set to the camera source.
			if (m_reticleDisplay && mb_reticleDisplayed && m_reticleInput == RaycastInput.Camera)
			{
				m_reticleDisplay.OnCollision(m_cameraRaycastHit);
			}
        }
		else
		{
			// Nothing was hit, deactive the last interactive item
			if (m_lastCameraInteractiveItem)
				m_lastCameraInteractiveItem.Out();

			// Clear the old information
			m_lastCameraInteractiveItem = null;
			m_currentCameraInteractiveItem = null;
		}

		// Fires even on a miss, passing whatever hit the raycast wrote.
		if(OnCameraRaycasthit != null)
			OnCameraRaycasthit(m_cameraRaycastHit);
	}
	
	void UpdateRemoteRaycast()
	{
		if(!mb_remoteRaycastEnabled)
			return;
        
        // Falls back to the serialized remote transform when no override is set.
        Transform transform = m_remoteTransformOverride != null ? m_remoteTransformOverride : m_remoteTransform;
		// Create a ray that points forwards from the right hand.
		Ray ray = new Ray(transform.position, transform.forward);

        // The cast below uses the complement, so layers in this mask are skipped.
        LayerMask mask = m_remoteExclusionLayer != m_remoteExclusionLayerOverride ? m_remoteExclusionLayerOverride : m_remoteExclusionLayer;;
		// Do the raycast forweards to see if we hit an interactive item
		if (Physics.Raycast(ray, out m_remoteRaycastHit, m_raycastLenght, ~mask))
		{
			m_currentRemoteInteractiveItem = m_remoteRaycastHit.collider.GetComponent<VRInteractiveItem>();
			// The remote ray ignores items bound to the camera.
			if(m_currentRemoteInteractiveItem && m_currentRemoteInteractiveItem.m_raycastInput != RaycastInput.Remote)
			{
				m_currentRemoteInteractiveItem = null;
			}

			// Deactive the last interactive item 
			if (m_lastRemoteInteractiveItem && m_currentRemoteInteractiveItem != m_lastRemoteInteractiveItem)
				m_lastRemoteInteractiveItem.Out();      
            
            // On a change of target, the half-hand reticle's interaction is switched off first and
            // then back on below if the new target is an item, so the last call wins.
            if (m_lastRemoteInteractiveItem && m_currentRemoteInteractiveItem != m_lastRemoteInteractiveItem)
                GVRHalfHand.Instance.m_reticleDisplay.setReticleInteraction(false);

			// If we hit an interactive item and it's not the same as the last interactive item, then call Over
            if (m_currentRemoteInteractiveItem && m_currentRemoteInteractiveItem != m_lastRemoteInteractiveItem)
                {
					m_currentRemoteInteractiveItem.Over();
					GVRHalfHand.Instance.m_reticleDisplay.setReticleInteraction(true);
                }

            // Fill in w/ the new information from this frame
            m_lastRemoteInteractiveItem = m_currentRemoteInteractiveItem;
			if (m_reticleDisplay && mb_reticleDisplayed && m_reticleInput == RaycastInput.Remote)
			{
				m_reticleDisplay.OnCollision(m_remoteRaycastHit);
			}
        }
		else
        {
            // Nothing was hit, deactive the last interactive item
            if (m_lastRemoteInteractiveItem)
            {
                m_lastRemoteInteractiveItem.Out();
                // Clears the half-hand reticle interaction only when an item was being pointed at.
                GVRHalfHand.Instance.m_reticleDisplay.setReticleInteraction(false);
            }

			
			// Clear the old information
			m_lastRemoteInteractiveItem = null;
			m_currentRemoteInteractiveItem = null;
		}

		if(OnRemoteRaycasthit != null)
			OnRemoteRaycasthit(m_remoteRaycastHit);
	}

	/// <summary>
	/// Casts from any transform with the remote ray's mask and length, draws a red debug ray for
	/// 0.2 s, and returns the hit whether or not anything was struck, so callers check its
	/// collider.
	/// </summary>
	public RaycastHit GetForwardRaycast (Transform tr)
	{
		Debug.DrawRay(tr.position, tr.forward * m_raycastLenght, Color.red, 0.2f);
		// Create a ray that points forwards from the given transform.
		Ray ray = new Ray (tr.position, tr.forward);
        LayerMask mask = m_remoteExclusionLayer != m_remoteExclusionLayerOverride ? m_remoteExclusionLayerOverride : m_remoteExclusionLayer;
		// Do the raycast forweards to see if we hit an interactive item
		RaycastHit hit = new RaycastHit ();
		Physics.Raycast (ray, out hit, m_raycastLenght, ~mask);

		return hit;
	}

    #endregion

    #region Input callbacks
    /// <summary>
    /// Each input handler forwards to both current items, so one press can reach a camera item and
    /// a remote item in the same frame.
    /// </summary>
    private void HandleClick()
	{
		if(m_currentCameraInteractiveItem)
			m_currentCameraInteractiveItem.Click();
		
		if(m_currentRemoteInteractiveItem)
			m_currentRemoteInteractiveItem.Click();
    }

	private void HandleDoubleClick()
	{
		if(m_currentCameraInteractiveItem)
			m_currentCameraInteractiveItem.DoubleClick();
		
		if(m_currentRemoteInteractiveItem)
			m_currentRemoteInteractiveItem.DoubleClick();
    }
	
	private void HandleUp()
	{
		if(m_currentCameraInteractiveItem)
			m_currentCameraInteractiveItem.Up();
		
		if(m_currentRemoteInteractiveItem)
			m_currentRemoteInteractiveItem.Up();
    }
	
	private void HandleDown()
	{
		if(m_currentCameraInteractiveItem)
			m_currentCameraInteractiveItem.Down();
		
		if(m_currentRemoteInteractiveItem)
			m_currentRemoteInteractiveItem.Down();
    }

	private void HandleRelease()
	{
		if(m_currentCameraInteractiveItem)
			m_currentCameraInteractiveItem.Release();
		
		if(m_currentRemoteInteractiveItem)
			m_currentRemoteInteractiveItem.Release();
    }		

	private void HandleTouch()
	{
		if(m_currentCameraInteractiveItem)
			m_currentCameraInteractiveItem.Touch();
		
		if(m_currentRemoteInteractiveItem)
			m_currentRemoteInteractiveItem.Touch();		
	}
#endregion
}
