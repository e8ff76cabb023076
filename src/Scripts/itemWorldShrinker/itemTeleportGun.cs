/*
 * Lets the player aim a beam from the held gun's muzzle at waypoint objects and, on release, move
 * the camera's parent rig to the chosen waypoint behind a short darkening fade. Grabbing
 * subscribes press, release and raycast handlers. A press shows the beam, each raycast callback
 * updates the hovered object and the beam ends, and a release over a tagged waypoint starts the
 * fade-in. Update drives the overlay alpha and calls ApplyTeleport at full darkness. ApplyTeleport
 * copies the target's pose and scale, raises the static event, switches which linked waypoints are
 * selectable, and starts the fade-out.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using VRStandardAssets.Utils;

// This class represents the teleport gun
public class itemTeleportGun : usableItem {
	public Transform m_canonTransform;
    [WwiseID]
    public string m_eventTeleportVortex;
    [WwiseID]
    public string m_eventTeleportStopVortex;
    [WwiseID]
    public string m_eventTeleportValidate;

    /// <summary>
    /// Length in seconds of each half of the fade: with 0.08 the view darkens over 0.08 s before
    /// the move and clears over another 0.08 s after it.
    /// </summary>
    public  float  m_fadeDuration = 0.08f;
    public  float  m_maxAlpha = 0.4f;
	[SerializeField]
	private LayerMask m_LayerTeleport;
	/// <summary>
	/// Overlay found under the camera's parent in Start; only its alpha is changed.
	/// </summary>
	private Image     m_fadeImage;
    public  LineRenderer m_lineRenderer;
    /// <summary>
    /// Counts down to zero. While it is above zero a fade is running, and HandleRelease will not
    /// start a new teleport.
    /// </summary>
    private float     m_curFadeTimer;
    /// <summary>
    /// True while darkening toward the teleport, false while clearing after it.
    /// </summary>
    private bool      m_fading;
	/// <summary>
	/// Waypoint the player stands at; only the waypoints linked to it are made selectable.
	/// </summary>
	private	GameObject m_curWaypoint;
	/// <summary>
	/// Waypoint picked on release; InitializeTeleportWaypoint makes it the current waypoint.
	/// </summary>
	private Transform m_targetTransform;
	private Transform m_transformsource;
	private string    m_waypointTag = "Waypoint";
    private GameObject m_hoveredObject;
	private bool mb_pressed;
    /// <summary>
    /// Prevents double subscription, and makes press and release do nothing while the handlers are
    /// not registered.
    /// </summary>
    private bool m_inputEventRegistered = false;

	public static event Action<GameObject> OnTeleportToWaypointEvent; 

	/// <summary>
	/// Only a player-held gun sets itself up; if the object is already grabbed at start, OnGrab
	/// runs so that input gets registered.
	/// </summary>
	private void Start() {
        if (!m_userIsPlayer)
            return;

        initialisation();

		m_lineRenderer.enabled = false;
		m_transformsource = Camera.main.transform.parent;

		// With the target equal to the initial waypoint, passing false hides that waypoint's links
		// until the gun is grabbed.
		m_curWaypoint = m_remoteScript.m_initWaypoint;
		if (m_curWaypoint)
			m_targetTransform = m_curWaypoint.transform;
		InitializeTeleportWaypoint(false);

		m_fadeImage = m_transformsource.GetComponentInChildren<Image>();

		var grabItem = GetComponent<GrabItem>();
		if (grabItem && m_remoteScript.m_grabbedObject == gameObject)
			OnGrab();
	}

    protected override void OnEnable()
    {
        base.OnEnable();
        RegisterEvents();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        UnregisterEvents();
    }

    protected override void Update()
    {
        base.Update();
        // Beam width follows the item's world scale, so a resized player sees a matching
        // thickness: 0.01 at scale 1, 0.1 at scale 10.
        m_lineRenderer.SetWidth(0.01f * transform.lossyScale.x, 0.01f * transform.lossyScale.x);

        if (m_curFadeTimer > 0)
        {
            m_curFadeTimer = Mathf.Max(m_curFadeTimer - Time.deltaTime, 0);

            // While darkening, the ratio runs from 1 to 0, so alpha rises from 0 to m_maxAlpha;
            // while clearing, 1 - ratio runs from 0 to 1, so alpha falls back to 0. Example:
            // duration 0.08, timer 0.02, fading gives Lerp(0.4, 0, 0.25) = 0.3.
            float alpha = Mathf.Lerp(m_maxAlpha, 0, m_fading ? m_curFadeTimer / m_fadeDuration : 1-m_curFadeTimer / m_fadeDuration);
            Color tmpColor = m_fadeImage.color;
            tmpColor.a = alpha;
            m_fadeImage.color = tmpColor;
            if(m_curFadeTimer <= 0 && m_fading)
            {
                ApplyTeleport();
            }
        }
    }

	public override void use() 
    {
		base.use();
        activate();
    }

    /// <summary>
    /// Forwards a click to the hovered object if it has a VRInteractiveItem, and only while the
    /// action is active.
    /// </summary>
    public void activate() {
        if (!isActionActive())
            return;

        if (m_hoveredObject) {
            VRInteractiveItem teleWaypoint = m_hoveredObject.GetComponent<VRInteractiveItem>();
            if (teleWaypoint)
                teleWaypoint.Click();
        }
    }

	// This function is called when the Raycast hits something
	private void OnRaycastHit(RaycastHit _hit) {
		// Default beam length when nothing is hit or the beam is hidden.
		float _distance = 100f;

		// Hover is tracked only while the beam is shown, that is between press and release;
		// otherwise any hovered waypoint is reset and cleared.
		if(_hit.collider && m_lineRenderer.enabled) {
			// On a change of target, the previous waypoint gets Reset(true) and a newly hovered
			// waypoint starts rotating from the current waypoint's rotation.
			if(_hit.collider.gameObject != m_hoveredObject) {
				if(m_hoveredObject && m_hoveredObject.CompareTag(m_waypointTag))
					m_hoveredObject.GetComponent<TeleportWaypoint>().Reset(true);
				if(_hit.collider.gameObject.gameObject.CompareTag(m_waypointTag)) {
					_hit.collider.gameObject.gameObject.GetComponent<TeleportWaypoint>().StartRotation(m_curWaypoint.transform.rotation);
				}
			}
			m_hoveredObject = _hit.collider.gameObject;
			_distance = _hit.distance;
		} else {
			if(m_hoveredObject && m_hoveredObject.CompareTag(m_waypointTag))
				m_hoveredObject.GetComponent<TeleportWaypoint>().Reset(true);
			m_hoveredObject = null;
		}

		m_lineRenderer.SetPosition(0, m_canonTransform.position);
		m_lineRenderer.SetPosition(1, m_canonTransform.position + m_canonTransform.forward * _distance);
	}

	/// <summary>
	/// Sets the collider and waypoint state of each waypoint linked to m_curWaypoint to _display,
	/// skipping null entries, then makes the pending target current.
	/// </summary>
	private void InitializeTeleportWaypoint(bool _display) {
		if (m_curWaypoint) {
			TeleportWaypoint teleWaypoint = m_curWaypoint.GetComponent<TeleportWaypoint>();
			if (teleWaypoint) {
				for (int i = 0; i < teleWaypoint.m_linkedWaypoints.Length; i++)
					SetWaypointEnable(_display, teleWaypoint.m_linkedWaypoints[i]);
			}
		}
		if (m_targetTransform)
			m_curWaypoint = m_targetTransform.gameObject;
	}

	private void ApplyTeleport() {
        AkSoundEngine.PostEvent(m_eventTeleportValidate, m_targetTransform.gameObject);
		// Restarting the timer with m_fading false makes Update fade the overlay back to clear.
		m_curFadeTimer = m_fadeDuration;
		m_fading =false;

		// The whole rig takes the waypoint's scale too, so the waypoint sets the player's size.
		m_transformsource.position = m_targetTransform.position;
		m_transformsource.rotation = m_targetTransform.rotation;
		m_transformsource.localScale = m_targetTransform.localScale;

        if (OnTeleportToWaypointEvent != null)
            OnTeleportToWaypointEvent(m_targetTransform.gameObject);

		// Order matters: the first call disables the old waypoint's links and switches
		// m_curWaypoint to the target; the second enables the target's links.
		InitializeTeleportWaypoint(false);
		InitializeTeleportWaypoint(true);

        GVRHalfHand.Instance.m_curWaypoint = m_targetTransform.gameObject.GetComponent<TeleportWaypoint>();
    }

	private void SetWaypointEnable(bool _set, GameObject _waypoint) {
		if (!_waypoint)
			return;

		// Disabling the collider keeps the beam's raycast from hitting that waypoint.
		Collider col = _waypoint.GetComponent<Collider>();
		TeleportWaypoint teleWaypoint = _waypoint.GetComponent<TeleportWaypoint>();
		if (col)
			col.enabled = _set;
		if (teleWaypoint)
			teleWaypoint.Reset(_set);
	}

    private void HandleRelease() {
        if (!m_userIsPlayer || !m_inputEventRegistered)
            return;

        AkSoundEngine.PostEvent(m_eventTeleportStopVortex, gameObject);

		m_lineRenderer.enabled = false;
		mb_pressed = false;
		// The target is taken only when no fade is running and the hovered object carries the
		// waypoint tag; Update finishes the move.
		if (m_curFadeTimer <= 0 && m_hoveredObject && m_hoveredObject.CompareTag(m_waypointTag))
		{
			m_targetTransform = m_hoveredObject.transform;
			m_curFadeTimer = m_fadeDuration;
			m_fading = true;
		}
    }

    private void HandlePress() {
        if (!m_userIsPlayer || !m_inputEventRegistered)
           return;

        AkSoundEngine.PostEvent(m_eventTeleportVortex, gameObject);
        
		m_lineRenderer.enabled = true;
    }

    public override void OnGrabEvent(GameObject _sender, bool _takeOrDrop)
    {
        // Proceeds when the user is the player or the grab comes from the player's hand.
        if (!m_userIsPlayer && _sender != GVRHalfHand.Instance.gameObject)
            return;

        if (_takeOrDrop)
            OnGrab();
        else
            OnDrop();
    }

	public void OnGrab() {
        // If setup has not run yet, CheckInit waits one frame and runs Start if it is still
        // needed.
        if (!m_initialised && gameObject.activeSelf)
        {
            StartCoroutine(CheckInit());
        }

        m_grabbed = true;
        m_timeUsed = SaveData.GetToolPlaytime(m_toolType);
        m_lineRenderer.enabled = false;
        RegisterEvents();
        // While held, remote raycasts start from the muzzle, and the current waypoint's links
        // become selectable.
        RaycastManager.Instance.m_remoteTransformOverride = m_canonTransform;
        InitializeTeleportWaypoint(true);
    }

    IEnumerator CheckInit()
    {
        yield return null;      // wait for init()
        if(!m_initialised)
            Start();
    }

    /// <summary>
    /// Undoes OnGrab: restores the raycast origin, hides the links, saves playtime and
    /// unsubscribes.
    /// </summary>
    public void OnDrop() {
        AkSoundEngine.PostEvent(m_eventTeleportStopVortex, gameObject);
        m_grabbed = false;
        SaveData.UpdateToolPlaytime(m_toolType, m_timeUsed);
        RaycastManager.Instance.ResetRemoteTransform();
        m_lineRenderer.enabled = false;
        InitializeTeleportWaypoint(false);
        UnregisterEvents();
    }

    private void RegisterEvents()
    {
        if (m_inputEventRegistered)
            return;

        m_inputEventRegistered = true;
        RaycastManager.Instance.OnRemoteRaycasthit += OnRaycastHit;
        m_Input = VRInput.Instance;

        // Under the emulator, touch events drive press and release, otherwise down and up;
        // UnregisterEvents checks the same flag so it removes the same handlers.
        if (GVRHalfHand.Instance.m_emulatorActive)
            m_Input.OnTouch += HandlePress;
        else
            m_Input.OnDown += HandlePress;

        if (GVRHalfHand.Instance.m_emulatorActive)
            m_Input.OnRelease += HandleRelease;
        else
            m_Input.OnUp += HandleRelease;
    }

    private void UnregisterEvents()
    {
        if (!m_inputEventRegistered)
            return;

        m_inputEventRegistered = false;
        RaycastManager.Instance.OnRemoteRaycasthit -= OnRaycastHit;

        if (GVRHalfHand.Instance.m_emulatorActive)
            m_Input.OnTouch -= HandlePress;
        else
            m_Input.OnDown -= HandlePress;

        if (GVRHalfHand.Instance.m_emulatorActive)
            m_Input.OnRelease -= HandleRelease;
        else
            m_Input.OnUp -= HandleRelease;
    }
}
