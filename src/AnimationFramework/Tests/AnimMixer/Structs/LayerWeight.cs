/*
 * Serialized pairing of animator layer indices with a curve that maps one input weight to their
 * layer weight.
 */
using System;
using UnityEngine;

[Serializable]
public class LayerWeight
{
    public int[] m_targetLayers;
    public AnimationCurve m_weightCurve;
}
