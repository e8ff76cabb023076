/*
 * Each frame, maps camera roll to the first animation's progress: a level head gives 0.5.
 */
using UnityEngine;

public class TestTilt : MonoBehaviour {

    public AnimTester m_animTester;

    void Update()
    {
        var y = Camera.main.transform.right.y;
        // Right vector y of 1 gives 0, and -1 gives 1.
        y = 0.5f - y * 0.5f;
        m_animTester.m_animations[0].m_animPercent = y;
    }
}
