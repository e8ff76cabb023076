/*
 * Singleton holding player progress flags and total play time, registered as the instance in
 * Awake.
 */
using UnityEngine;
using System;

public class PlayerManager : MonoBehaviour
{
    [NonSerialized]
    public uint m_elbowConfig = 0;
    public bool m_SurgeryComplete = false;
    public bool m_StadiumComplete = false;
    public bool m_MallComplete = false;

    static PlayerManager m_instance;

    /// <summary>
    /// Sums scaled frame time, only while this component is enabled.
    /// </summary>
    public float m_totalPlayTime = 0.0f;

    public static PlayerManager Instance
    {
        get
        {
            return m_instance;
        }
    }

    private void Awake()
    {
        m_instance = this;
    }

    private void Update()
    {
        m_totalPlayTime += Time.deltaTime;
    }
}
