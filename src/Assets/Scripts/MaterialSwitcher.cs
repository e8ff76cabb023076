/*
 * Inspector-configured switch that applies one shared index across several groups at once. Each
 * renderer group gets the material at that index, and each light group gets the colour and
 * intensity at that index.
 */
using System;
using UnityEngine;

[Serializable]
public class MaterialSwitcher {

    [Serializable]
    public class MaterialGroup {
        public Renderer[] ToSwitch;
        public Material[] SwitchMaterials;
    }

    [Serializable]
    public class LightGroup
    {
        public Light[] ToSwitch;
        public LightSetting[] SwitchColors;
    }

    [Serializable]
    public class LightSetting
    {
        public Color Color;
        public float Intensity = 1.0f;
    }

    public MaterialGroup[] Renderers;
    public LightGroup[] Lights;

    /// <summary>
    /// newIndex must be valid in every group's SwitchMaterials and SwitchColors. If it is not, the
    /// loop throws part way through and leaves the earlier groups already switched.
    /// </summary>
    public void ApplySwitch(int newIndex)
    {
        //Update renderers
        for (int i = 0; i < Renderers.Length; ++i)
        {
            foreach(Renderer rend in Renderers[i].ToSwitch)
            {
                rend.material = Renderers[i].SwitchMaterials[newIndex];
            }
        }

        //Update lights
        for (int i = 0; i < Lights.Length; ++i)
        {
            foreach (Light light in Lights[i].ToSwitch)
            {
                light.color = Lights[i].SwitchColors[newIndex].Color;
                light.intensity = Lights[i].SwitchColors[newIndex].Intensity;
            }
        }
    }
}
