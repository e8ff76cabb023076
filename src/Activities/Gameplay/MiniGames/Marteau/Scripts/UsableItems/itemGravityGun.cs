/*
 * Gravity-gun tool. A remote raycast sets the hovered object and the beam length, and use either
 * grabs an Interactive-layer object or launches the one already held. Update carries a held object
 * in front of the gun. A grab first glides the object from where it was over m_grabTime seconds,
 * and use is ignored during that glide. While the tool is in hand, the raycast origin is
 * redirected to the cannon transform, and it is reset on drop.
 */
using UnityEngine;

public class itemGravityGun : usableItem {
	public float m_grabbedObjectOffset = 0.3f;
	public float m_launchVelocity = 10.0f;
	public float m_grabTime = 0.5f;
	public ReticleDisplay m_remoteReticule;

	private GameObject m_grabbedObject = null;
	private GameObject m_hoveredObject = null;
	private LineRenderer m_lineRenderer = null;
	private Vector3 m_offsetToTransform;
	private float m_curGrabTime;
	private Vector3 m_objectOriginPos;
	private Quaternion m_objectOriginRot;
	public Transform m_canonTransform;

	void Start() {
		initialisation();
		
		m_lineRenderer = GetComponent<LineRenderer>();
		m_lineRenderer.enabled = false;
		
		m_remoteScript.OnInventoryOpen += OnInventoryOpen;
		m_remoteScript.OnInventoryClose += OnInventoryClose;
		
		//detect if we're dead and came back to life
		GrabItem grabItem = GetComponent<GrabItem>();
		if (grabItem && m_remoteScript.m_grabbedObject == gameObject)
		{
			OnGrab();
		}
		
		RaycastManager.Instance.OnRemoteRaycasthit += OnRaycastHit;

		// An assigned cannon is tilted 15 degrees about its X axis; without one, the gun's own
		// transform is the beam origin.
		if(m_canonTransform != null)
			m_canonTransform.forward = Quaternion.Euler(15,0,0) * m_canonTransform.forward;
		else
			m_canonTransform = gameObject.transform;
	}
	
	protected override void OnDestroy() {
		base.OnDestroy();
		if (m_initialised) {
			m_remoteScript.OnInventoryOpen -= OnInventoryOpen;
			m_remoteScript.OnInventoryClose -= OnInventoryClose;
			RaycastManager.Instance.OnRemoteRaycasthit -= OnRaycastHit;
		}
	}
	
	protected override void Update()
	{
		base.Update();
		// Beam width follows the gun's scale, e.g. 0.005 at a lossy X scale of 0.5.
		m_lineRenderer.SetWidth (0.01f * transform.lossyScale.x, 0.01f * transform.lossyScale.x);
		if (m_grabbedObject) {
			UpdateGrabbedObject();
		}
			
	}
	
	public override void use() {
		base.use();
		activate();
	}
	
	public void activate() {
		if (!isActionActive()) {
			return;
		}
		
		if (IsGrabbingTransition()) {
			return;
		}
		
		if (m_grabbedObject) {
			//Shoot the grabbed object
			Rigidbody rb = m_grabbedObject.GetComponent<Rigidbody>();
			if (rb) {
				rb.isKinematic = false;
				// VelocityChange adds the launch speed regardless of the object's mass.
				rb.AddForce(transform.forward * m_launchVelocity, ForceMode.VelocityChange);		
			}
			
			m_grabbedObject = null;
			m_lineRenderer.enabled = true;
		} else if (m_hoveredObject && m_hoveredObject.layer == (int)Constant.Layer.Interactive) {
			//Grab an item
			m_curGrabTime = m_grabTime;
			m_grabbedObject = m_hoveredObject;
			m_objectOriginPos = m_grabbedObject.transform.position;
			// Stores the object's rotation relative to the gun, so UpdateGrabbedObject can keep
			// that relation as the gun turns.
			m_objectOriginRot = Quaternion.Inverse(gameObject.transform.rotation) * m_grabbedObject.transform.rotation;
			
			Rigidbody rb = m_grabbedObject.GetComponent<Rigidbody>();
			if (rb) {
				rb.isKinematic = true;
			}
			
			m_hoveredObject = null;
			m_lineRenderer.enabled = false;
		}
	}
	

	private void UpdateGrabbedObject() {
		// The target lies along the gun's forward axis: the scaled offset plus the distance from
		// the hit point to the object's center, as captured by OnRaycastHit.
		Vector3 targetPosition = transform.position + transform.forward * m_grabbedObjectOffset * transform.lossyScale.x + transform.forward * m_offsetToTransform.magnitude;
		if (m_curGrabTime > 0.0) {
			// The factor rises from 0 to 1 as the timer drains; with m_grabTime 0.5 and 0.25 left
			// it is 0.5, halfway from the original position.
			targetPosition = Vector3.Lerp(m_objectOriginPos, targetPosition, (m_grabTime - m_curGrabTime) / m_grabTime);
			m_curGrabTime -= Time.deltaTime;
		}
		
		Rigidbody rb = m_grabbedObject.GetComponent<Rigidbody>();
		if (rb) {
			// Shifts the transform so the rigidbody's center of mass, not its pivot, lands on the
			// target.
			m_grabbedObject.transform.position = targetPosition - (rb.worldCenterOfMass - m_grabbedObject.transform.position);
		} else {
			m_grabbedObject.transform.position = targetPosition;
		}
		m_grabbedObject.transform.rotation = transform.rotation * m_objectOriginRot;
	}
	
	private void OnRaycastHit(RaycastHit _hit) {
		float lineLength = 100.0f;
		if (_hit.collider) {
			m_hoveredObject = _hit.collider.gameObject;
			lineLength = _hit.distance;
			
			// The center offset is refreshed only while nothing is held, so a held object keeps
			// the distance measured when it was grabbed.
			if (m_grabbedObject == null) {
				if (_hit.collider.attachedRigidbody) {
					m_offsetToTransform = _hit.collider.attachedRigidbody.worldCenterOfMass - _hit.point;
				} else {
					m_offsetToTransform = m_hoveredObject.transform.position - _hit.point;
				}
			}
		}
		else {
			m_hoveredObject = null;
		}
		
		m_lineRenderer.SetPosition(0, m_canonTransform.position);
		m_lineRenderer.SetPosition(1, m_canonTransform.position + m_canonTransform.forward * lineLength);
	}
	
	private bool IsGrabbingTransition() {
		return m_curGrabTime > 0.0f;
	}
	
	public void OnInventoryOpen() {
		if (m_grabbed) {
			m_lineRenderer.enabled = false;
		}
	}
	
	public void OnInventoryClose() {
		// The beam comes back only if no object is being carried, since carrying one hides it.
		if (m_grabbed && !m_grabbedObject) {
			m_lineRenderer.enabled = true;
		}
	}
	
	public override void OnGrabEvent(GameObject _who, bool _takeOrDrop) {
		m_grabbed = _takeOrDrop;
		if (_takeOrDrop) {
			OnGrab();
		}
		else {
			OnDrop();
		}
	}
	
	public void OnGrab() {
		m_lineRenderer.enabled = true;
		RaycastManager.Instance.m_remoteTransformOverride = m_canonTransform;
	}
	
	public void OnDrop() {
		RaycastManager.Instance.ResetRemoteTransform();
		m_lineRenderer.enabled = false;
	}
}
