/*
 * Moves the player between tagged waypoints behind a short blink fade. Pressing reveals the
 * waypoints linked to the current one, the raycast lets the player hover them, and releasing on
 * one starts a fade-out. When the fade-out bottoms out, ApplyTeleport copies that waypoint's pose
 * and scale to the player, hides the old links and begins the fade-in. m_curFadeTimer doubles as a
 * lock: press and release do nothing while it is above zero. Start teleports to m_initWaypoint at
 * once, so m_curWaypoint is set from the start.
 */
using UnityEngine;
using VRStandardAssets.Utils;
using UnityEngine.UI;

public class Teleporter : MonoBehaviour
{
    public Transform m_playerTransform;
    public VRInput m_Input;
    public Image m_fadeImage;
    public LayerMask m_ExclusionLayers;
    public GameObject m_initWaypoint;
    public float m_fadeDuration = 0.08f;
    public float m_maxAlpha = 0.4f;
    public bool m_onTouch;

    LineRenderer m_lineRenderer;
    float m_curFadeTimer;
    bool m_fading;
    GameObject m_curWaypoint;
    Transform m_targetTransform;
    GameObject m_hoveredObject;
    /// <summary>
    /// True between press and release; while set, changing the hovered waypoint resets the old one
    /// and rotates the new one.
    /// </summary>
    bool mb_pressed = false;

    string m_waypointTag = "Waypoint";
    float m_rayLenght = 100f;

    void OnEnable ()
    {
        m_Input = VRInput.Instance;
        // The press handler goes on OnTouch only with m_onTouch and the emulator active, otherwise
        // on OnDown; OnDisable tests the same condition to remove it from the same event.
        if (m_onTouch && GVRHalfHand.Instance.m_emulatorActive)
        {
            m_Input.OnTouch += HandlePress;
        }
        else
        {
            m_Input.OnDown += HandlePress;
        }

        m_Input.OnClick += HandleClic;
        m_Input.OnRelease += HandleRelease;
    }

    void OnDisable ()
    {
        if (m_onTouch && GVRHalfHand.Instance.m_emulatorActive)
        {
            m_Input.OnTouch -= HandlePress;
        }
        else
        {
            m_Input.OnDown -= HandlePress;
        }

        m_Input.OnClick -= HandleClic;
        m_Input.OnRelease -= HandleRelease;
    }

    void Start ()
    {
        m_lineRenderer = GetComponent<LineRenderer> ();

        Transform parent = Camera.main.transform.parent;
        // Looked up under the main camera's parent, replacing any inspector value.
        m_fadeImage = parent.GetComponentInChildren<Image>();

        m_targetTransform = m_initWaypoint.transform;
        // ApplyTeleport also starts a fade-in, so the scene opens at m_maxAlpha and clears.
        ApplyTeleport();
    }

    void Update ()
    {
        if (m_curFadeTimer > 0)
        {
            // Out-In fading process (blink)
            m_curFadeTimer = Mathf.Max(m_curFadeTimer - Time.deltaTime, 0);
            // During fade-out alpha rises from 0 to m_maxAlpha as the timer drains; during fade-in
            // it falls back. With 0.08 s and 0.4, 0.04 s left gives 0.5 and alpha 0.2 in either
            // phase.
            float t = Mathf.Lerp(m_maxAlpha, 0f, m_fading ? m_curFadeTimer / m_fadeDuration : 1f - m_curFadeTimer / m_fadeDuration);

            Color fadeColor = m_fadeImage.color;
            fadeColor.a = t;
            m_fadeImage.color = fadeColor;

            // Apply just before the end of first out process
            if (m_curFadeTimer <= 0 && m_fading)
            {
                // ApplyTeleport restarts the timer with m_fading false, turning the blink into its
                // fade-in half.
                ApplyTeleport();
            }
        }

        UpdateReticleRayCast();
    }

    void UpdateReticleRayCast ()
    {
        Transform _trRoot = gameObject.transform.transform;
        Ray _ray = new Ray (_trRoot.position, _trRoot.forward);
        Debug.DrawRay (_trRoot.position, _trRoot.forward * m_rayLenght, Color.blue, 0.016f);

        RaycastHit _hit;
        float raycastDistance = 100.0f;

        if (Physics.Raycast (_ray, out _hit, m_rayLenght, ~m_ExclusionLayers)) {
            // Hover callbacks fire only when the hit object changes: Over on the new one, Out on
            // the old.
            if (_hit.collider.gameObject != m_hoveredObject)
            {
                VRInteractiveItem _vrItem = _hit.collider.gameObject.GetComponent<VRInteractiveItem> ();
                if (_vrItem)
                {
                    _vrItem.Over();
                }

                if (m_hoveredObject)
                {
                    _vrItem = m_hoveredObject.GetComponent<VRInteractiveItem> ();
                    if (_vrItem)
                    {
                        _vrItem.Out ();
                    }
                }

                // While pressed, leaving a waypoint resets it and entering one starts its rotation
                // from the current waypoint's orientation.
                if (mb_pressed)
                {
                    if (m_hoveredObject && m_hoveredObject.CompareTag(m_waypointTag))
                    {
                        m_hoveredObject.GetComponent<TeleportWaypoint>().Reset(true);
                    }
                    

                    if (_hit.collider.gameObject.gameObject.CompareTag(m_waypointTag))
                    {
                        _hit.collider.gameObject.gameObject.GetComponent<TeleportWaypoint>().StartRotation(m_curWaypoint.transform.rotation);
                    }
                }
            }
            
            m_hoveredObject = _hit.collider.gameObject;
            raycastDistance = _hit.distance;
        }
        else {

            var vrItem = m_hoveredObject ? m_hoveredObject.GetComponent<VRInteractiveItem>() : null;
            if (vrItem)
            {
                vrItem.Out();
            }

            if(mb_pressed && m_hoveredObject && m_hoveredObject.CompareTag(m_waypointTag))
            {
                m_hoveredObject.GetComponent<TeleportWaypoint>().Reset(true);
            }
            
            m_hoveredObject = null;
        }
        
        // With no hit the line runs the default 100 units, equal to the ray reach.
        m_lineRenderer.enabled = true;
        m_lineRenderer.SetPosition(0, _trRoot.position);
        m_lineRenderer.SetPosition(1, _trRoot.position + _trRoot.forward * raycastDistance);
    }

    void ApplyTeleport()
    {
        m_curFadeTimer = m_fadeDuration;
        m_fading = false;

        m_playerTransform.position = m_targetTransform.position;
        m_playerTransform.rotation = m_targetTransform.rotation;
        // Scale is copied too, so a waypoint can resize the player.
        m_playerTransform.localScale = m_targetTransform.localScale;

        // Links of the waypoint being left are disabled before m_curWaypoint moves to the target;
        // on the first call from Start it is still null and this is skipped.
        if (m_curWaypoint)
        {
            // Disable connected waypoints
            TeleportWaypoint _teleportWaypoint = m_curWaypoint.GetComponent<TeleportWaypoint>();
            if (_teleportWaypoint)
            {
                for (int i = 0; i < _teleportWaypoint.m_linkedWaypoints.Length; i++)
                {
                    SetWaypointEnable(false, _teleportWaypoint.m_linkedWaypoints[i]);
                }
            }
        }

        m_curWaypoint = m_targetTransform.gameObject;
    }

    void SetWaypointEnable (bool _set, GameObject _waypoint)
    {
        if (!_waypoint)
            return;

        Collider _waypointCollider = _waypoint.GetComponent<Collider>();
        TeleportWaypoint _teleportWaypoint = _waypoint.GetComponent<TeleportWaypoint>();
        if (_waypointCollider)
        {
            // With its collider off a waypoint cannot be hit through it, so only links revealed by
            // a press can be targeted.
            _waypointCollider.enabled = _set;
        }

        if (_teleportWaypoint)
        {
            _teleportWaypoint.Reset(_set);
        }
    }

    void HandleRelease ()
    {
        mb_pressed = false;

        if (m_curFadeTimer <= 0)
        {
            if (m_hoveredObject && m_hoveredObject.CompareTag(m_waypointTag))
            {
                // Target is stored here and applied only when the fade-out ends in Update.
                m_targetTransform = m_hoveredObject.transform;

                // Start process
                m_curFadeTimer = m_fadeDuration;
                m_fading = true;
            }
            else
            {
                // Releasing anywhere but a waypoint hides the revealed links again.
                TeleportWaypoint teleportWaypoint = m_curWaypoint.GetComponent<TeleportWaypoint>();
                if (teleportWaypoint)
                {
                    for (int i = 0; i < teleportWaypoint.m_linkedWaypoints.Length; i++)
                    {
                        SetWaypointEnable(false, teleportWaypoint.m_linkedWaypoints[i]);
                    }
                }
            }
        }
    }

    void HandlePress ()
    {
        if (m_curFadeTimer <= 0)
        {
            mb_pressed = true;

            // Links are shown only when no blink is running.
            TeleportWaypoint teleportWaypoint = m_curWaypoint.GetComponent<TeleportWaypoint>();
            if (teleportWaypoint)
            {
                for (int i = 0; i < teleportWaypoint.m_linkedWaypoints.Length; i++)
                {
                    SetWaypointEnable(true, teleportWaypoint.m_linkedWaypoints[i]);
                }
            }
        }
    }

    void HandleClic()
    {
        if (m_hoveredObject)
        {
            VRInteractiveItem _vrItem = m_hoveredObject.GetComponent<VRInteractiveItem>();
            if (_vrItem)
            {
                _vrItem.Click();
            }
        }
    }
}
