/*
 * Swaps the scene's baked light probe data for the settings of the chosen BakedProbes entry.
 */
using System;
using UnityEngine;

[Serializable]
public class LightProbeSwitcher
{
    public BakedProbs[] BakedProbes;

    public void ApplySwitch(int _index)
    {
        LightmapSettings.lightProbes.bakedProbes = BakedProbes[_index].GetSettings();

    }
}
