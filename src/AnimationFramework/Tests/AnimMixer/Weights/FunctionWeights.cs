/*
 * Drives animator layer weights from one user weight in the range 0 to 1, passed through each
 * entry's curve.
 */
using System;
using UnityEngine;

[Serializable]
public class FunctionWeights
{
    public LayerWeight[] m_layerWeights;
    [Range(0f, 1f)]
    public float m_userWeight;

    public void Update(Animator m_anim)
    {
        foreach (LayerWeight weight in this.m_layerWeights)
        {
            foreach (int layerIndex in weight.m_targetLayers)
            {
                // Every layer in an entry gets the same value: with a linear 0-to-1 curve and
                // m_userWeight 0.3, each gets 0.3. A layer listed in two entries ends with the
                // later entry's value.
                m_anim.SetLayerWeight(layerIndex, weight.m_weightCurve.Evaluate(this.m_userWeight));
            }
        }
    }
}
