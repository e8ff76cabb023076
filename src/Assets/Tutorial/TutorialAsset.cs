/*
 * Data for one tutorial: its id, the speaker and priority flags that TutorialManager.PlayTutorial
 * reads, and up to four steps, each with a delay before it, a text id, a Wwise name and the GUID
 * actually posted. A step whose GUID is 0 ends the sequence. The icon material is shown on every
 * started step and restored after m_delayIcon seconds.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "tuto_", menuName = "Utils/TutorialAsset")]
public class TutorialAsset : ScriptableObject
{
    public tutorialID m_tutoID;

    public bool m_IsGeneralSpeaking = false;

    public bool m_repeatForever = false;

    public bool m_needSyntheticReminder = false;

    public bool m_lowPrioCanBeCut = false;

    public bool m_BrendanaCannotBeCutByGeneral = false;

    public float m_delay = 0f;
    public Localization.StringID m_LocID;
    [WwiseID]
    public string m_wwiseId;
    [SerializeField, HideInInspector]
    public uint m_wwiseGUID;

    public float m_delay_1 = 0f;
    public Localization.StringID m_LocID_1;
    [WwiseID]
    public string m_wwiseId_1;
    [SerializeField, HideInInspector]
    public uint m_wwiseGUID_1;

    public float m_delay_2 = 0f;
    public Localization.StringID m_LocID_2;
    [WwiseID]
    public string m_wwiseId_2;
    [SerializeField, HideInInspector]
    public uint m_wwiseGUID_2;

    public float m_delay_3 = 0f;
    public Localization.StringID m_LocID_3;
    [WwiseID]
    public string m_wwiseId_3;
    [SerializeField, HideInInspector]
    public uint m_wwiseGUID_3;

    public Material m_IconOnScreen;
    public float m_delayIcon = 2f;
}
