/*
 * Drives a scrolling ECG display on this object's mesh material. Start shows the black texture and
 * remembers the initial offset; StartECG swaps in the green texture and turns on scrolling, and
 * StopECG halts it and can restore that offset. While scrolling, Update eases the current speed
 * toward m_targetScrollSpeed and slides the horizontal texture offset. ErrorFeedback plays a sound
 * and steps through the error textures, raising the target speed for each one, then returns to
 * green at the default speed. The coroutine and Update share only the target speed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FX_ECG_Screen : MonoBehaviour
{
    /// <summary>
    /// Negative speeds move the offset toward lower U values; at -1 the texture slides one full
    /// width per second.
    /// </summary>
    private float m_defaultScrollSpeed = -1.0f;
    /// <summary>
    /// Indexed with the same counter as m_errorTextureSequence, so entry i sets the target speed
    /// while error texture i is shown.
    /// </summary>
    private float[] m_errorScrollSpeed = { -10.0f, -5.0f };
    private float m_scrollingBlendSpeed = 3;
    public bool m_RestoreTextureOffsetOnStop = true;

    private MeshRenderer m_renderer;
    private float m_curScrollSpeed;
    private float m_targetScrollSpeed;
    private float m_scrollingOffset;
    private Vector2 m_TextureOffsetInit;
    private bool m_scrolling = false;
    private Coroutine m_errorCoroutine;
    private int m_errorTextureIndex = 0;

    public Texture m_blackTexture;
    public Texture m_greenTexture;
    public Texture[] m_errorTextureSequence;

    void Start()
    {
        m_renderer = GetComponent<MeshRenderer>();
        if (m_renderer != null)
        {
            m_TextureOffsetInit = m_renderer.material.GetTextureOffset("_MainTex");
            m_scrollingOffset = m_TextureOffsetInit.x;
            
            // L'écran ECG commence en noir
            m_renderer.material.SetTexture("_MainTex", m_blackTexture);
        }
        m_targetScrollSpeed = m_defaultScrollSpeed;
        m_curScrollSpeed = m_defaultScrollSpeed;
    }

    public void StartECG()
    {
        m_renderer.material.SetTexture("_MainTex", m_greenTexture);
        m_scrolling = true;
    }

    void Update()
    {
        if (m_scrolling)
        {
            // Eases toward the target rather than jumping: with blend 3 at 60 fps, t = 0.05, so
            // going from -1 to -10 the first frame gives -1.45.
            m_curScrollSpeed = Mathf.Lerp(m_curScrollSpeed, m_targetScrollSpeed, m_scrollingBlendSpeed * Time.deltaTime);

            // Offset accumulates without wrapping, so it keeps growing in magnitude for as long as
            // scrolling runs.
            m_scrollingOffset += m_curScrollSpeed * Time.deltaTime;
            m_renderer.material.SetTextureOffset("_MainTex", new Vector2(m_scrollingOffset, 0));
        }
    }

    public void StopECG()
    {
        m_scrolling = false;
        if (m_RestoreTextureOffsetOnStop)
        {
            m_renderer.material.SetTextureOffset("_MainTex", m_TextureOffsetInit);
        }
    }

    public void ErrorFeedback()
    {
        // Restarting cancels any running sequence, so only one coroutine writes the target speed
        // and the texture index.
        if (m_errorCoroutine != null)
        {
            StopCoroutine(m_errorCoroutine);
        }
        m_errorCoroutine = StartCoroutine(ErrorFeedbackCoroutine());
    }

    private IEnumerator ErrorFeedbackCoroutine()
    {
        AkSoundEngine.PostEvent("Play_UI_Surgery_WrongInput", gameObject);

        m_errorTextureIndex = 0;
        while (m_errorTextureIndex < m_errorTextureSequence.Length)
        {
            Texture tex = m_errorTextureSequence[m_errorTextureIndex];
            // The offset is read before the texture swap and written back after it, so the scroll
            // position carries over to the new texture.
            Vector2 offset = m_renderer.material.GetTextureOffset("_MainTex");
            m_renderer.material.SetTexture("_MainTex", tex);
            m_renderer.material.SetTextureOffset("_MainTex", offset);
            m_targetScrollSpeed = m_errorScrollSpeed[m_errorTextureIndex];
            yield return Yielders.Get(1.0f);
            m_errorTextureIndex++;
        }
        Vector2 offset2 = m_renderer.material.GetTextureOffset("_MainTex");
        m_renderer.material.SetTexture("_MainTex", m_greenTexture);
        m_renderer.material.SetTextureOffset("_MainTex", offset2);
        // Update blends the speed back down over the next frames instead of snapping to it.
        m_targetScrollSpeed = m_defaultScrollSpeed;
    }
}
