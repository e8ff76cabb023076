/*
 * Serializable data for a give action: an optional required point of interest, a preferred give
 * position, target and hand transforms, a keep distance and a runtime-only cooldown.
 */
using System;
using UnityEngine;

[Serializable]
public class GiveTarget {
    public NPC_PointOfInterest  m_requireActivePOI;

    public Transform            m_preferredGivePos;

    public Transform m_giveTarget;
    public Transform m_giveTargetHand;

    public float m_givePosKeepDist = 0.05f;

    [NonSerialized]
    public float m_cooldown;
}
