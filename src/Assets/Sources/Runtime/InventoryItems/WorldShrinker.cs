/*
 * Cycles a transform's local scale through m_scaleCycle on each click, hiding the change behind a
 * blink of m_fadeImage. HandleClic advances the index and starts the fade-out; Update darkens the
 * image, applies the new scale at the darkest point, then fades back in. Clicks during a blink are
 * ignored.
 */
using UnityEngine;
using UnityEngine.UI;
using VRStandardAssets.Utils;

public class WorldShrinker : MonoBehaviour
{
    public Transform m_shrinkingTransform;
    public VRInput m_Input;
    public float m_fadeDuration = 0.08f;
    public float m_maxAlpha = 0.4f;
    public Vector3[] m_scaleCycle;
    public Image m_fadeImage;

    int m_currentScaleIndex;
    float m_curFadeTimer;
    bool m_fading;


    void OnEnable ()
    {
        m_Input = VRInput.Instance;

        m_Input.OnClick += HandleClic;
    }

    void OnDisable ()
    {
        m_Input.OnClick -= HandleClic;
    }

    void Start ()
    {
        m_shrinkingTransform.localScale = m_scaleCycle[m_currentScaleIndex];
    }

    void Update ()
    {
        if (m_curFadeTimer > 0)
        {
            // Out-In fading process (blink)
            m_curFadeTimer = Mathf.Max(m_curFadeTimer - Time.deltaTime, 0);
            // Alpha rises to m_maxAlpha while m_fading, then falls back to 0 once the fade-in
            // phase starts.
            float t = Mathf.Lerp(m_maxAlpha, 0f, m_fading ? m_curFadeTimer / m_fadeDuration : 1f - m_curFadeTimer / m_fadeDuration);

            Color fadeColor = m_fadeImage.color;
            fadeColor.a = t;
            m_fadeImage.color = fadeColor;

            // Apply just before the end of first out process
            if (m_curFadeTimer <= 0 && m_fading)
            {
                m_curFadeTimer = m_fadeDuration;
                m_fading = false;
                m_shrinkingTransform.localScale = m_scaleCycle[m_currentScaleIndex];
            }
        }
    }

    void HandleClic ()
    {
        if (m_curFadeTimer <= 0)
        {
            m_currentScaleIndex++;
            // Wraps to the first entry: with three scales, index 2 advances to 3 and resets to 0.
            if(m_currentScaleIndex >= m_scaleCycle.Length)
            {
                m_currentScaleIndex = 0;
            }

            // Start process
            m_curFadeTimer = m_fadeDuration;
            m_fading = true;
        }
    }
}
