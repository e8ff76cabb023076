/*
 * Drives a pointer that follows the controller orientation from GVRProxy, raycasts from its tip,
 * and on a touch either picks up a hovered object on the Interactive layer or releases and
 * launches the one held. Each frame Update places the gun at the end of an arm from m_remotePivot.
 * It then runs the raycast when nothing is held, or the carry step when something is. The raycast
 * leaves the hovered object, hit point and grab offset for HandleTouch, which in turn sets the
 * countdown and origin pose that UpdateGrabbedObject uses. A touch on a point near the NavMesh
 * also sends m_npc there.
 */
using UnityEngine;
using VRStandardAssets.Utils;

public class GravityGun : MonoBehaviour
{
    public GameObject m_remotePivot;
    public float m_armLenght;
    public VRInput m_Input;
    [SerializeField] private LayerMask m_ExclusionLayers;
	public ReticleDisplay m_remoteReticule;
    public NPC_Controller m_npc;
    
    GameObject m_grabbedObject;
    GameObject m_hoveredObject;
    LineRenderer m_lineRenderer;
    /// <summary>
    /// Vector from the hit point to the object's centre, taken at the last raycast; only its length
    /// is used, so a held object floats as far ahead as its centre lay behind the surface that was
    /// hit.
    /// </summary>
    Vector3 m_offsetToTransform;

    public float m_grabbedObjectOffset = 0.3f;
    public float m_launchVelocity = 10.0f;
    public float m_grabTime = 0.5f;

    float m_rayLenght = 25f;

    /// <summary>
    /// Counts down from m_grabTime after a grab; while above zero the object is still being pulled
    /// in and touches are ignored.
    /// </summary>
    float m_curGrabTime;
    Vector3 m_objectOriginPos;
    /// <summary>
    /// Object rotation expressed in the gun's frame at grab time, so the gun's later rotation can
    /// be reapplied to it.
    /// </summary>
    Quaternion m_objectOriginRot;
    /// <summary>
    /// Last ray hit point, or Vector3.zero when the ray hit nothing this frame; HandleTouch treats
    /// zero as no target.
    /// </summary>
    Vector3 m_hoveredPos;
    Vector3 m_parentScale = Vector3.one;

    void Start()
    {
        m_lineRenderer = GetComponent<LineRenderer>();
	}

	void OnEnable ()
    {
        m_Input = VRInput.Instance;
        m_Input.OnCancel += HandleCancel;
        m_Input.OnTouch += HandleTouch;
	}

    void OnDisable ()
    {
        m_Input.OnCancel -= HandleCancel;
        m_Input.OnTouch -= HandleTouch;
    }

    void Update ()
    {
        // Line width and arm length are multiplied by the parent's x scale so the pointer keeps
        // its proportions when the player rig is rescaled.
        if (transform.parent)
        {
            m_parentScale = transform.parent.localScale;
            m_lineRenderer.SetWidth(0.01f * m_parentScale.x, 0.01f * m_parentScale.x);
        }

        Quaternion orientation = GVRProxy.Orientation;

        // update remote pivot rotation by gvr sensor
        m_remotePivot.transform.localRotation = orientation;

        // update remote rotation by gvr sensor
        gameObject.transform.localRotation = orientation;

        // update local position in accords with remote pivot
        Vector3 localPosition = m_remotePivot.transform.position + m_remotePivot.transform.forward * m_armLenght * m_parentScale.x;
        gameObject.transform.position = localPosition;

        if (m_grabbedObject == null)
            UpdateReticleRayCast();
        else
            UpdateGrabbedObject();
    }

    void UpdateGrabbedObject ()
    {
        // Target point ahead of the gun: with offset 0.3, parent scale 1 and a grab distance of
        // 0.2, it lands 0.5 units along the gun's forward axis.
        Vector3 newObjectPos = transform.position + transform.forward * m_grabbedObjectOffset * m_parentScale.x + transform.forward * m_offsetToTransform.magnitude;

        // Transition into object close to player
        if (m_curGrabTime > 0.0f)
        {
            // Blend factor rises from 0 to 1 over the countdown: with m_grabTime 0.5 and 0.4 left,
            // t = 0.1 / 0.5 = 0.2, a fifth of the way from where the object was grabbed.
            newObjectPos = Vector3.Lerp(m_objectOriginPos, newObjectPos, (m_grabTime - m_curGrabTime) / m_grabTime);
            m_curGrabTime -= Time.deltaTime;
        }

        Rigidbody rigidbody = m_grabbedObject.GetComponent<Rigidbody>();
        if (rigidbody)
        {
            // Shifts the transform by the gap between centre of mass and pivot so the centre of
            // mass, not the pivot, sits on the target.
            m_grabbedObject.transform.position = newObjectPos - (rigidbody.worldCenterOfMass - m_grabbedObject.transform.position);
        }
        else
        {
            m_grabbedObject.transform.position = newObjectPos;
        }

        // Prevent desync with gun orientation, temporaly ; desync may occur with native physic collides ????
        m_grabbedObject.transform.rotation = transform.rotation * m_objectOriginRot;

        m_lineRenderer.enabled = false;
    }

	void UpdateReticleRayCast ()
    {
		if (!m_remoteReticule) {
			return;
		}

        Transform _trRoot = gameObject.transform;

        Ray _ray = new Ray (_trRoot.position, _trRoot.forward);
        Debug.DrawRay (_trRoot.position, _trRoot.forward * m_rayLenght, Color.blue, 0.016f);

        RaycastHit _hit;
        float raycastDistance = 100.0f;

        m_hoveredPos = Constant.Vector3.zero;

        // The mask is inverted so every layer except the excluded ones can be hit, up to 25 units.
        if (Physics.Raycast (_ray, out _hit, m_rayLenght, ~m_ExclusionLayers)) {
			m_hoveredPos = _hit.point;
			m_remoteReticule.OnCollision (_hit);

            m_hoveredObject = _hit.collider.gameObject;
            raycastDistance = _hit.distance;

            if (m_grabbedObject == null)
            {
                if (_hit.collider.attachedRigidbody)
                {
                    m_offsetToTransform = _hit.collider.attachedRigidbody.worldCenterOfMass - _hit.point;
                }
                else
                {
                    m_offsetToTransform = m_hoveredObject.transform.position - _hit.point;
                }
            }
        }
		else {
            m_hoveredObject = null;
		}

        m_lineRenderer.enabled = true;
        m_lineRenderer.SetPosition(0, _trRoot.position);
        // On a miss raycastDistance keeps its 100 default, so the drawn line runs past the ray's
        // reach.
        m_lineRenderer.SetPosition(1, _trRoot.position + _trRoot.forward * raycastDistance);
    }

    void HandleTouch ()
    {
        NavMeshHit navMeshHit;
        // The NPC move is tried before and independently of grabbing; the hit must lie within 3
        // units of a NavMesh surface.
        if(m_hoveredPos != Constant.Vector3.zero && NavMesh.SamplePosition(m_hoveredPos, out navMeshHit, 3f, NavMesh.AllAreas))
        {
            m_npc.SetDestination(navMeshHit.position);
        }

        if (IsGrabbingTransition())
            return;

        // Release or launch
        if (m_grabbedObject)
        {
            Rigidbody rigidbody = m_grabbedObject.GetComponent<Rigidbody>();
            if (rigidbody)
            {
                // Physics is handed back before the impulse so the force applies; an object
                // without a Rigidbody is simply left where it is.
                rigidbody.isKinematic = false;
                rigidbody.AddForce(m_remotePivot.transform.forward * m_launchVelocity, ForceMode.Impulse);
            }

            m_grabbedObject = null;
        }
        else if (m_hoveredObject && m_hoveredObject.layer == (int)Constant.Layer.Interactive)
        {
            // Grabbe hovered object
            m_curGrabTime = m_grabTime;
            m_grabbedObject = m_hoveredObject;
            
            m_objectOriginPos = m_grabbedObject.transform.position;
            // Inverse gun rotation times object rotation gives the object's orientation in gun
            // space; UpdateGrabbedObject multiplies it by the current gun rotation.
            m_objectOriginRot = Quaternion.Inverse(gameObject.transform.rotation) * m_grabbedObject.transform.rotation;

            Rigidbody rigidbody = m_grabbedObject.GetComponent<Rigidbody>();
            if (rigidbody)
            {
                // Kinematic so physics does not fight the position set every frame while held.
                rigidbody.isKinematic = true;
            }

            m_hoveredObject = null;
        }
    }

    void HandleCancel()
    {
        // Cancel reloads the scene only when StaticPrefabSingleton has no instance.
        if (StaticPrefabSingleton.s_instance == null)
        {
            loadingManager.Instance.ReloadScene();
        }
    }

    bool IsGrabbingTransition()
    {
        // Transition into object close to player
        return m_curGrabTime > 0;
    }
}
