using UnityEngine;
using System;
using VRStandardAssets.Utils;

/// <summary>
/// Each frame this casts a ray forward and tracks the ControllerInteractiveItem it hits. It
/// forwards VRInput events to that item and stretches its own z scale to the ray, so the object
/// also draws the laser.
/// </summary>
public class ControllerRaycaster : MonoBehaviour
{
	public event Action<RaycastHit> OnRaycasthit;

	[SerializeField] bool m_ShowDebugRay;
	[SerializeField] float m_RayLength;
	/// <summary>
	/// Layers in this mask are ignored, because the raycast uses its complement.
	/// </summary>
	[SerializeField] LayerMask m_ExclusionLayers;


	ControllerInteractiveItem m_CurrentInteractible;       // The current interactive item.
	ControllerInteractiveItem m_LastInteractible;          // The last interactive item.
	VRInput m_input;

	void OnEnable()
	{
		VRInput.Instance.OnClick += HandleClick;
		VRInput.Instance.OnDoubleClick += HandleDoubleClick;
		VRInput.Instance.OnUp += HandleUp;
		VRInput.Instance.OnDown += HandleDown;
		// Remembers which VRInput instance was subscribed to, so Update can tell when it has been
		// replaced.
		m_input = VRInput.Instance;
	}

	/// <summary>
	/// Unsubscribes only from the instance that is current now.
	/// </summary>
	void OnDisable()
	{
		VRInput.Instance.OnClick -= HandleClick;
		VRInput.Instance.OnDoubleClick -= HandleDoubleClick;
		VRInput.Instance.OnUp -= HandleUp;
		VRInput.Instance.OnDown -= HandleDown;
	}

	void HandleDown()
	{
		if (m_CurrentInteractible != null)
		{
			m_CurrentInteractible.Down ();
		}
	}

	void HandleUp()
	{
		if (m_CurrentInteractible != null)
		{
			m_CurrentInteractible.Up ();
		}
	}

	void HandleDoubleClick()
	{
		if (m_CurrentInteractible != null)
		{
			m_CurrentInteractible.DoubleClick ();
		}
	}

	void HandleClick()
	{
		if (m_CurrentInteractible != null)
		{
			m_CurrentInteractible.Click ();
		}
	}

	void Update()
	{
		// A replaced VRInput instance has no handlers of ours, so subscribe again to the new one.
		if (m_input != VRInput.Instance)
			OnEnable ();
		
		LaserRaycast();
	}

	void LaserRaycast()
	{
		// Show the debug ray if required
		if(m_ShowDebugRay)
		{
			Debug.DrawRay(transform.position, transform.forward * m_RayLength, Color.blue);
		}
		// Create a ray that points forwards from this object.
		Ray ray = new Ray(transform.position, transform.forward);
		RaycastHit hit;

		// Do the raycast forweards to see if we hit an interactive item
		if (Physics.Raycast (ray, out hit, m_RayLength, ~m_ExclusionLayers)) 
		{
			ControllerInteractiveItem interactible = hit.collider.GetComponent<ControllerInteractiveItem>(); //attempt to get the InteractiveItem on the hit object
			// This is set even when the hit object has no interactive item, and then input events
			// go nowhere.
			m_CurrentInteractible = interactible;

			// If we hit an interactive item and it's not the same as the last interactive item, then call Over
			if (interactible && interactible != m_LastInteractible)
				interactible.Over ();

			// Deactive the last interactive item 
			if (interactible != m_LastInteractible)
				DeactiveLastInteractible();

			// This must come after DeactiveLastInteractible, which reads and clears the previous
			// item.
			m_LastInteractible = interactible;
			
			// Something was hit, stretch the ray to the hit position.
			if (OnRaycasthit != null)
				OnRaycasthit (hit);
			// The laser ends at the hit point. For example, a hit 3.2 units away gives a scale of
			// (1, 1, 3.2).
			transform.localScale = new Vector3 (1f, 1f, Vector3.Distance(transform.position, hit.point));
		}
		else 
		{
			// Nothing was hit, deactive the last interactive item.
			DeactiveLastInteractible ();
			m_CurrentInteractible = null;          // No current interactive item to reference

			// Stretch the ray to its full length
			transform.localScale = new Vector3 (1f, 1f, m_RayLength);
		}
	}

	void DeactiveLastInteractible()
	{
		if (m_LastInteractible == null) 
			return;

		m_LastInteractible.Out ();
		m_LastInteractible = null;
	}
}
