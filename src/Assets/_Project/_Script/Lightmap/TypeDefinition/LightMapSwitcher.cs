/*
 * Replaces the scene's whole lightmap list with a single entry whose far lightmap is the chosen
 * texture.
 */
using System;
using UnityEngine;

[Serializable]
public class LightMapSwitcher
{
    public Texture2D[] LightMaps;


    public void ApplySwitch(int newIndex)
    {
        var lightData = new LightmapData();
        // An index outside LightMaps throws.
        lightData.lightmapFar = LightMaps[newIndex];
        LightmapSettings.lightmaps = new LightmapData[] { lightData};
    }

}
