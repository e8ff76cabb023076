/*
 * Lets the held shrinker change the player's size. Holding the press input for half a second shows
 * a row of spheres, one per ShrinkerSizeConfig, and a beam from the muzzle. Raycast callbacks
 * highlight the sphere under the beam. Releasing over a sphere picks its config, sends a
 * GiantEvent, raises OnWorldShrinkerEvent and starts a darkening fade. When the fade-in ends,
 * Update sets the rig's scale and the recorded player size from that config, then fades back out.
 * m_UIDictionary, which maps each spawned sphere to its config, is shared by every step, so Start
 * must run first; OnGrab makes sure it has.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using VRStandardAssets.Utils;
using MallMiniGame;

// This class represents the shrinker
public class itemWorldShrinker : usableItem {
	//The shrinker can change the size of the world. Normal size is x10, large size is x5 and small size is /2. 
	private const float C_offsetX = 0.25f;

    public  Color         m_highlightColor;
    public  Color         m_normalColor;
	
    /// <summary>
    /// Rig whose localScale becomes the chosen config's scale; taken from the camera's parent in
    /// Start.
    /// </summary>
    [NonSerialized]
    public  Transform      m_shrinkingTransform;
    public  Transform      m_canonTransform;
    public  float          m_fadeDuration = 0.08f;
    public  float          m_maxAlpha = 0.4f;
    public  Vector3        m_offsetPositionUI = new Vector3(0.0f, 1.2f, 0.0f);
    public  ShrinkerSizeConfig[] m_shrinkerSizeconfigArray;
    /// <summary>
    /// Keys are the spawned sphere instances, so a raycast hit object can be looked up directly.
    /// </summary>
    private Dictionary<GameObject, ShrinkerSizeConfig> m_UIDictionary;
    private Image          m_fadeImage;
    [SerializeField]
    private LayerMask      m_layerShrinker;
    private LineRenderer   m_lineRenderer;
    private int            m_currentScaleIndex;
    private float          m_curFadeTimer;
    private bool           m_fading;
    private bool           m_pressed;
    /// <summary>
    /// Seconds left before a press counts as a hold; HandlePress sets it to 0.5.
    /// </summary>
    private float          m_startHold;
    /// <summary>
    /// Object under the beam during a press; kept only if it is a sphere key.
    /// </summary>
    private GameObject     m_selectedGO;
    /// <summary>
    /// Sphere of the size in force. It starts as the normal sphere, and its config gives the scale
    /// applied at the end of the fade.
    /// </summary>
    private GameObject     m_changeSizeGO;
    private GameObject     m_UIRefGO;
    private bool           m_shrinkerRegistered;
    private GameObject     m_giantMapKey;
    private Shader[]       m_shaderBackup;
    private int            m_colorPropertyID;
    /// <summary>
    /// Highlighted sphere, spun while the hold continues.
    /// </summary>
    private Transform      m_selectedCube;
    /// <summary>
    /// Local position of each sphere: x is set per sphere and z puts the row 0.6 in front of the
    /// pivot.
    /// </summary>
    private Vector3        m_offset = new Vector3(0.0f, 0.0f, 0.6f);
	private static int	   MaxShaderBackup = 10;

	private void Start() {
        // Set before the early return, so the ID is ready even on a run that returns early.
        m_colorPropertyID = Shader.PropertyToID("_Color");

		if (m_initialised)
			return;

		initialisation();

		m_lineRenderer = GetComponent<LineRenderer>();
        m_lineRenderer.enabled = false;
        m_shrinkingTransform = Camera.main.transform.parent;
        Transform _headTransform = Camera.main.transform.parent;
		m_fadeImage = _headTransform.GetComponentInChildren<Image>();

        //init UIDictionary from array
        m_UIDictionary = new Dictionary<GameObject, ShrinkerSizeConfig>();

        // The pivot is parented to the hand's parent, not to the item, so the spheres do not
        // follow the item's motion.
        m_UIRefGO = new GameObject("ShrinkerUIPivot");
        m_UIRefGO.transform.position = transform.position;
        m_UIRefGO.transform.rotation = transform.rotation;
        m_UIRefGO.transform.parent = GVRHalfHand.Instance.transform.parent;
        for (int i = 0; i < m_shrinkerSizeconfigArray.Length; i++)
        {
            m_selectedGO = Instantiate(m_shrinkerSizeconfigArray[i].m_UIGameObject);
            if (m_shrinkerSizeconfigArray[i].m_size == GiantEvent.shrinkSize.normal)
            {
                m_changeSizeGO = m_selectedGO;
            }
            else if (m_shrinkerSizeconfigArray[i].m_size == GiantEvent.shrinkSize.giant)
            {
                m_giantMapKey = m_selectedGO;
            }

            m_selectedGO.transform.parent = m_UIRefGO.transform;
            m_UIDictionary.Add(m_selectedGO, m_shrinkerSizeconfigArray[i]);
        }

		//hide UI
		m_UIRefGO.SetActive(false);

        // m_selectedGO served as a loop temporary above and is cleared so nothing starts selected.
        m_selectedGO = null;
		m_shaderBackup = new Shader[MaxShaderBackup];
    }

	public static event Action<GiantEvent.shrinkSize> OnWorldShrinkerEvent;

    protected override void OnEnable()
    {
        base.OnEnable();
        m_Input = VRInput.Instance; 
        if (m_userIsPlayer)
        {
            RegisterEvents();
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        if (m_userIsPlayer)
        {
            UnregisterEvents();
        }
    }

    protected override void Update()
    {
        // While the hand's input is disabled nothing here runs, including the fade.
        if (GVRHalfHand.Instance.m_disableInput)
            return;

        base.Update();

        if(m_pressed && !InventoryManager.Instance.isActive()) 
        {
            m_startHold -= Time.deltaTime;

			if (m_startHold <= 0)
			{
				// The first frame past the hold does the one-time setup: beam, raycast origin and
				// exclusion layer, and sphere layout. Later frames only spin the highlighted
				// sphere.
				if (!m_lineRenderer.enabled)
				{
					m_lineRenderer.enabled = true;
					// Every size case uses the width from the current size's config, tapering to
					// zero at the far end.
					switch (GVRHalfHand.Instance.m_playerShrinkSize)
					{
						case GiantEvent.shrinkSize.giant:
							m_lineRenderer.SetWidth(m_UIDictionary[m_changeSizeGO].m_LineRendererWidth, 0.0f);
							break;
						case GiantEvent.shrinkSize.normal:
							m_lineRenderer.SetWidth(m_UIDictionary[m_changeSizeGO].m_LineRendererWidth, 0.0f);
							break;
						case GiantEvent.shrinkSize.small:
							m_lineRenderer.SetWidth(m_UIDictionary[m_changeSizeGO].m_LineRendererWidth, 0.0f);
							break;
					}

                    Debug.Log("**********************");
                    Debug.Log(" Shrinker change Layer");
                    Debug.Log("**********************");
					RaycastManager.Instance.m_remoteTransformOverride = m_canonTransform;
                    RaycastManager.Instance.m_remoteExclusionLayerOverride = m_layerShrinker;
				
					m_UIRefGO.SetActive(true);
					// Setting localPosition overrides the world position set just before, placing
					// the pivot at m_offsetPositionUI in the hand's parent space; only the item's
					// yaw is kept, so the row stays level.
					m_UIRefGO.transform.position = transform.position;
					m_UIRefGO.transform.localPosition = m_offsetPositionUI;
					Vector3 _calculatedRot = transform.rotation.eulerAngles;
					_calculatedRot.x = 0f;
					_calculatedRot.z = 0f;
					m_UIRefGO.transform.rotation = Quaternion.Euler(_calculatedRot);
					// Spheres are spaced by C_offsetX with an extra 0.05 after the second: with
					// three configs they sit at x = -0.25, 0 and 0.3.
					float _curOffset = -C_offsetX;
					for (int i = 0; i < m_UIDictionary.Count; i++)
					{
						m_offset.x = _curOffset;
						GameObject _curGO = m_UIDictionary.ElementAt(i).Key;
						_curGO.transform.localPosition = m_offset;
						_curGO.transform.localRotation = Constant.Quaternion.identity;

						_curOffset += C_offsetX;
						if(i == 1) {
							_curOffset += 0.05f;
						}
					}
				}

				if (m_selectedCube != null)
				{
					// Spins at 50 degrees per second about the local up axis.
					m_selectedCube.localRotation *= Quaternion.Euler(0f, 50f * Time.deltaTime, 0f);
				}
			}
        }

        if(m_curFadeTimer > 0)
        {
            m_curFadeTimer = Mathf.Max(m_curFadeTimer - Time.deltaTime, 0);
            // Same curve as the teleport fade: with duration 0.08, timer 0.02 and fading, alpha =
            // Lerp(0.4, 0, 0.25) = 0.3.
            float alpha = Mathf.Lerp(m_maxAlpha, 0, m_fading ? m_curFadeTimer / m_fadeDuration : 1-m_curFadeTimer / m_fadeDuration);
            Color tmpColor = m_fadeImage.color;
            tmpColor.a = alpha;
            m_fadeImage.color = tmpColor;
            // At full darkness the size change is applied; resetting the timer with m_fading false
            // makes the following frames clear the overlay.
            if(m_curFadeTimer <= 0 && m_fading)
            {
                m_curFadeTimer = m_fadeDuration;
                m_fading = false;
                m_shrinkingTransform.localScale = m_UIDictionary[m_changeSizeGO].m_scale;
                GVRHalfHand.Instance.m_playerShrinkSize = m_UIDictionary[m_changeSizeGO].m_size;
            }
        }
    }

    public override void OnGrabEvent(GameObject _who, bool _takeOrDrop)
    {
        // A grab by the player's hand marks the user as the player and subscribes input; any grab
        // then runs OnGrab.
        if (_takeOrDrop)
        {
            if (_who == GVRHalfHand.Instance.gameObject)
            {
                m_userIsPlayer = true;
                RegisterEvents();
            }
            OnGrab();
        }
        else
            OnDrop();
    }

    public void OnGrab()
    {
        // Covers a grab that arrives before Unity has called Start.
        if (!m_initialised)
            Start();

        m_grabbed = true;
        m_timeUsed = SaveData.GetToolPlaytime(m_toolType);

		// If the hand holds a replacement giant config, it takes the giant sphere's place in the
		// dictionary, so picking giant later uses it.
		for (int i = 0; i < m_UIDictionary.Count; i++) {
			if (m_UIDictionary.ElementAt(i).Value.m_size == GiantEvent.shrinkSize.giant && GVRHalfHand.Instance.m_surchargeGiant != null) {
				m_UIDictionary[m_giantMapKey] = GVRHalfHand.Instance.m_surchargeGiant;
				break;
			}
		}
    }

    public void OnDrop()
    {
        UnregisterEvents();
        m_grabbed = false;
        SaveData.UpdateToolPlaytime(m_toolType, m_timeUsed);
    }

	private void HandleRelease()
	{
        // Without an active press it does nothing, so the pause and inventory callers have no
        // effect when idle.
        if (!m_pressed)
            return;

        AkSoundEngine.PostEvent("Stop_Mutator_Vortex", gameObject);

        m_pressed = false;
        RaycastManager.Instance.ResetRemoteTransform();
        Debug.Log("********************");
        Debug.Log(" Shrinker : Resume change Layer");
        Debug.Log("********************");
        RaycastManager.Instance.ResetRemoteLayer();
        m_lineRenderer.enabled = false;
        // Releasing over a sphere picks its size: activate starts the change, and the sound and
        // OnWorldShrinkerEvent follow the size. Releasing elsewhere keeps the earlier choice.
        if (m_selectedGO && m_UIDictionary.ContainsKey(m_selectedGO))
        {
            m_changeSizeGO = m_selectedGO;
            activate(m_UIDictionary[m_changeSizeGO]);

            m_useLineRenderer = false;
            m_useReticule = false;

            //change sound according to new shrinker size
            if (m_UIDictionary[m_changeSizeGO].m_size == GiantEvent.shrinkSize.giant)
            {
                m_useLineRenderer = true;
                m_useReticule = true;
                AkSoundEngine.PostEvent("Play_Mutator_Giant", Camera.main.gameObject);
                OnWorldShrinkerEvent.Fire(GiantEvent.shrinkSize.giant);
            }
            else if (m_UIDictionary[m_changeSizeGO].m_size == GiantEvent.shrinkSize.small)
            {
                AkSoundEngine.PostEvent("Play_Mutator_Tiny", Camera.main.gameObject);
                OnWorldShrinkerEvent.Fire(GiantEvent.shrinkSize.small);
            }
            else
            {
                AkSoundEngine.PostEvent("Play_Mutator_Normal", Camera.main.gameObject);
                OnWorldShrinkerEvent.Fire(GiantEvent.shrinkSize.normal);
            }
        }
        m_UIRefGO.SetActive(false);
        // Only the giant size keeps the hand's beam and reticule. This check uses m_changeSizeGO,
        // so a release away from the spheres reapplies the size in force before the hand refreshes
        // its line renderer.
        if (m_UIDictionary[m_changeSizeGO].m_size == GiantEvent.shrinkSize.giant)
        {
            m_useLineRenderer = true;
            m_useReticule = true;
        }
        else
        {
            m_useLineRenderer = false;
            m_useReticule = false;
        }
        GVRHalfHand.Instance.LineRendererConfigByTool();
    }

	private void HandlePress()
	{
        // Needs the item grabbed and the inventory closed. Hides the hand's beam and reticule, and
        // starts the 0.5 s hold that Update counts down.
        if (!m_grabbed || InventoryManager.Instance.isActive())
            return;

        m_useLineRenderer = false;
        m_useReticule = false;
        AkSoundEngine.PostEvent("Play_Mutator_Vortex", gameObject);
		m_pressed = true;
		m_startHold = 0.5f;
    }

    private void OnRaycastHit(RaycastHit _hit)
    {
        // Outside a press, any leftover highlight is cleared and the beam is not updated.
        if (!m_pressed)
        {
            if (m_selectedGO)
            {
                SelectedObjectDisplayOff(ref m_selectedGO);
            }
            return;
        }
        // Beam length is one unit times the rig's x scale, shortened to the hit distance when
        // closer: a rig scale of 10 with a hit at 4 gives 4.
        float _distance = 1 * GVRHalfHand.Instance.transform.parent.transform.localScale.x;
        if (_hit.collider)
        {
            _distance = Mathf.Min(_hit.distance, _distance);
            // Highlight changes only when the hit object differs. A hit on anything but a sphere
            // clears the selection, so a release then picks nothing.
            bool _newGoHit = m_selectedGO != _hit.collider.gameObject;
            if (m_selectedGO && _newGoHit)
            {
                SelectedObjectDisplayOff(ref m_selectedGO);
            }
            m_selectedGO = _hit.collider.gameObject;
            if (m_selectedGO)
            {
                if (m_UIDictionary.ContainsKey(m_selectedGO))
                {
                    //animate selected UI sphere
                    if (_newGoHit)
                    {
                        AkSoundEngine.PostEvent("Play_Mutator_Point", gameObject);
                        SelectedObjectDisplayOn(m_selectedGO);
                    }
                }
                else
                {
                    m_selectedGO = null;
                }
            }
        }
        else if (m_selectedGO)
        {
            SelectedObjectDisplayOff(ref m_selectedGO);
        }
        m_lineRenderer.SetPosition(0, m_canonTransform.transform.position);
        m_lineRenderer.SetPosition(1, m_canonTransform.transform.position + m_canonTransform.transform.forward * _distance);
    }
    
    public override void use()
    {
        base.use();
    }

    private void activate(ShrinkerSizeConfig _config)
    {
        if (!isActionActive())
            return;

        // Skipped while a fade is running, so a pick made during a fade sends no GiantEvent and
        // starts no new fade.
        if (m_curFadeTimer <= 0) {
            GiantEvent giantEvent = new GiantEvent(_config.m_size);
            EventManager.Instance.SendEvent(giantEvent);
            m_curFadeTimer = m_fadeDuration;
            m_fading = true;
        }
    }

    private void OnPauseCB() {
        HandleRelease();
    }

    /// <summary>
    /// Opening the inventory, like pausing, ends a hold as if it were released.
    /// </summary>
    public override void ActionOnInventoryOpen() {
        base.ActionOnInventoryOpen();
        HandleRelease();
    }

    private void RegisterEvents() {
        // The flag stops a second subscription when both OnEnable and OnGrabEvent call this; it
        // returns early before the hand singleton exists.
        if (m_shrinkerRegistered) {
            return;
        }
        if(GVRHalfHand.Instance == null)
        {
            return;
        }
        m_shrinkerRegistered = true;
        RaycastManager.Instance.OnRemoteRaycasthit += OnRaycastHit;
        PauseMenu.Instance.OnPause += OnPauseCB;

        if (GVRHalfHand.Instance.m_emulatorActive)
            m_Input.OnTouch += HandlePress;
        else
            m_Input.OnDown += HandlePress;

        if (GVRHalfHand.Instance.m_emulatorActive)
            m_Input.OnRelease += HandleRelease;
        else
            m_Input.OnUp += HandleRelease;
    }

    private void UnregisterEvents() {
        if (!m_shrinkerRegistered) {
            return;
        }
        m_shrinkerRegistered = false;
        RaycastManager.Instance.OnRemoteRaycasthit -= OnRaycastHit;
        PauseMenu.Instance.OnPause -= OnPauseCB;

        if (GVRHalfHand.Instance.m_emulatorActive)
            m_Input.OnTouch -= HandlePress;
        else
            m_Input.OnDown -= HandlePress;

        if (GVRHalfHand.Instance.m_emulatorActive)
            m_Input.OnRelease -= HandleRelease;
        else
            m_Input.OnUp -= HandleRelease;
    }

    private void SelectedObjectDisplayOn(GameObject _selectedObject)
    {
		// Inventory UI and switches that cannot toggle get no highlight.
		if(AIUtils.IsInventoryUI(_selectedObject))
			return;

        if(_selectedObject.layer == (int)Constant.Layer.Switch)
        {
            GPE_Switch _switch = _selectedObject.GetComponent<GPE_Switch>();
            if(_switch && !_switch.CanToggle())
            {
                return;
            }
        }

        // Skinned renderers are preferred and mesh renderers are the fallback. Every renderer
        // found gets m_highlightColor through .material, which gives each renderer its own
        // material instance.
        Renderer[] renderers = _selectedObject.GetComponentsInChildren<SkinnedMeshRenderer>();
        if (renderers.Length == 0)
            renderers = _selectedObject.GetComponentsInChildren<MeshRenderer>();
        
		// Set even when no renderer is found, so the object still spins during the hold.
		m_selectedCube = _selectedObject.transform;
		if (renderers.Length > 0) {
			int count = 0;
			foreach (Renderer renderer in renderers) {
				if (count < MaxShaderBackup) {
					count++;
				}
				renderer.material.SetColor(m_colorPropertyID, m_highlightColor);
			}

			AkSoundEngine.PostEvent("Play_Rollover_Point", _selectedObject);
        }
    }

    private void SelectedObjectDisplayOff(ref GameObject _selectedObject)
    {
        // The item itself is only deselected, never recolored.
        if (_selectedObject == gameObject)
        {
            _selectedObject = null;
            return;
        }

		// Restores m_normalColor on at most MaxShaderBackup renderers, found the same way as when
		// highlighting; the ref parameter clears the caller's field.
		if (_selectedObject && !AIUtils.IsInventoryUI(_selectedObject)) {
			m_selectedCube = null;
            Renderer[] renderers = _selectedObject.GetComponentsInChildren<SkinnedMeshRenderer>();
            if (renderers.Length == 0)
                renderers = _selectedObject.GetComponentsInChildren<MeshRenderer>();

			if (renderers.Length > 0) {
				int count = 0;
				foreach (Renderer renderer in renderers) {
					if (count < MaxShaderBackup) {
						renderer.material.SetColor(m_colorPropertyID, m_normalColor);
						count++;
					}
				}
			}
        }
        _selectedObject = null;
	}
}
