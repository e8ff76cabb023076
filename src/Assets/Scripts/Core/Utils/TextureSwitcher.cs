using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Cycles the texture of material slot m_index on m_applyTo through m_textures, wrapping back to
/// the first, at m_frequency changes per second. For example, a frequency of 4 swaps the texture
/// every 0.25 s. The loop runs for as long as the object lives.
/// </summary>
public class TextureSwitcher : MonoBehaviour
{
    public MeshRenderer m_applyTo;
    public Texture2D[] m_textures;
    public float m_frequency;
    public int m_index;

    private int m_curIndex = 0;

    // Use this for initialization
    void Start ()
    {
        StartCoroutine(WaitText());
    }

    IEnumerator WaitText()
    {
        while (true)
        {
            yield return Yielders.Get(1f / m_frequency);
            // Reading Renderer.materials gives this renderer its own material instances, so the
            // swap does not alter the shared asset.
            m_applyTo.materials[m_index].SetTexture("_MainTex", m_textures[m_curIndex]);
            m_curIndex++;
            if (m_curIndex >= m_textures.Length)
            {
                m_curIndex = 0;
            }
        }
    }
}
