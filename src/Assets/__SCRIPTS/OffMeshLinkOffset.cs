/*
 * Holds a float offset and a hidden serialized OffMeshLink reference; it has no behaviour.
 */
using UnityEngine;

public class OffMeshLinkOffset : MonoBehaviour{
    public float m_offset;

    [HideInInspector, SerializeField]
    OffMeshLink m_offMeshLink;
}
