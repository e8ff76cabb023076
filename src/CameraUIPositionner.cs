/*
 * Keeps a UI element orbiting a reference transform: Start stores its local offset, and each
 * Update copies the reference's rotation and rotates the offset by it.
 */
using UnityEngine;

public class CameraUIPositionner : MonoBehaviour {
    public Transform m_refTransform;
    public RectTransform m_myTransform;

    Vector3 m_offset;

    void Start()
    {
        m_offset = m_myTransform.localPosition;
    }
	// Update is called once per frame
	void Update () {
        m_myTransform.rotation = m_refTransform.rotation;
        Vector3 offset = m_refTransform.rotation * m_offset;
        m_myTransform.localPosition = offset;
    }
}
