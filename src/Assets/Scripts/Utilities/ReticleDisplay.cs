using UnityEngine;

//
// The pointing reticle: RaycastManager (and the tool prototypes) place it where their ray hits,
// laid on the surface and scaled with the distance so that it keeps the same size on screen;
// it shows its interactive look while the pointed object can be used.
//
public class ReticleDisplay : MonoBehaviour
{
	#region public attributes

	public Transform m_reticleTransform;	// the reticle moved to the hit point (this transform if none)
	public GameObject m_defaultLook;
	public GameObject m_interactiveLook;
	public bool mb_useNormal = true;		// lay the reticle on the hit surface rather than keep its rotation

	#endregion

	#region private attributes

	private Vector3 m_originalScale;
	private bool mb_interactive;

	#endregion

	#region MonoBehaviour functions

	void Awake()
	{
		if (m_reticleTransform == null)
			m_reticleTransform = transform;
		// Captured once; OnCollision always scales from this value, never from the current scale.
		m_originalScale = m_reticleTransform.localScale;
	}

	#endregion

	#region public functions

	// _force applies the look even if the state did not change (the looks may not match it yet)
	public void setReticleInteraction(bool _interactive, bool _force = false)
	{
		// mb_interactive starts false, so a first call with false only sets the looks when _force
		// is true.
		if (_interactive == mb_interactive && !_force)
			return;

		mb_interactive = _interactive;
		if (m_defaultLook)
			m_defaultLook.SetActive(!_interactive);
		if (m_interactiveLook)
			m_interactiveLook.SetActive(_interactive);
	}

	public void OnCollision(RaycastHit _hit)
	{
		m_reticleTransform.position = _hit.point;
		// Scale grows with distance to keep the on-screen size: a hit at 2 units gives twice the
		// original scale.
		m_reticleTransform.localScale = m_originalScale * _hit.distance;
		if (mb_useNormal)
			m_reticleTransform.rotation = Quaternion.FromToRotation(Vector3.forward, _hit.normal);
	}

	#endregion
}
