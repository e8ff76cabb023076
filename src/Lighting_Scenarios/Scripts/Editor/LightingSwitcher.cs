using UnityEngine;

/// <summary>
/// Sample script to switch between lighting scenarios. We offer a single API allowing users to 
/// switch between lighting scenarios you have created. 
/// 
/// You can call the ApplySwitch() api from this sample script directly or create 
/// your own script to call ApplySwitch.
/// </summary>

[ExecuteInEditMode]
public class LightingSwitcher : MonoBehaviour
{
    public LightMapSwitcher LightMapSwitcher;
    public LightProbeSwitcher LightProbeSwitcher;
    public MaterialSwitcher MaterialSwitcher;
    [Range(0, 3)]
    public int index;

    /// <summary>
    /// To avoid the weird effect that all lightProbes positions are changed after several switch
    /// </summary>
    int m_initIndex;

	/// <summary>
    /// Instantly apply a lighting and visual mode scenario.
    /// 
    /// You can call this api from this sample script directly or create 
    /// your own script to call ApplySwitch. 
    /// </summary>
	/// <param name="_index"> The index of the scenario you want to switch to. </param>
	public void ApplySwitch(int _index)
    {
        LightMapSwitcher.ApplySwitch(_index);
        LightProbeSwitcher.ApplySwitch(_index);
        MaterialSwitcher.ApplySwitch(_index);
    }

    private void OnEnable()
    {
        // Remember the scenario active at enable; OnDisable restores its probes.
        m_initIndex = index;
    }

    private void OnDisable()
    {
        // With no light probe set loaded there is nothing to restore.
        if (LightmapSettings.lightProbes)
        {
            // Puts back the probes of the scenario captured at enable time, so probe changes from
            // switches made while enabled are undone on disable.
            LightmapSettings.lightProbes.bakedProbes = LightProbeSwitcher.BakedProbes[m_initIndex].GetSettings();
        }
    }
}
