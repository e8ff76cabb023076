/*
 * Records at Awake whether a StaticPrefabSingleton instance exists, exposing itself statically.
 */
using UnityEngine;

public class StaticPrefabChecker : MonoBehaviour
{
    public static StaticPrefabChecker s_instance;

    public bool m_foundStatic;

    void Awake()
    {
        s_instance = this;
        m_foundStatic = StaticPrefabSingleton.s_instance != null;
    }
}
