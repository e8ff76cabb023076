/*
 * On start, picks the material listed for the current localization language and assigns it to the
 * linked UI Image, the linked MeshRenderer, or both. Nothing changes when there is no target or no
 * matching entry.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizedMaterial : MonoBehaviour
{
    [System.Serializable]
    public class LocalizedAsset 

    {
        public Localization.Language m_language;
        public Material m_material;
    }

    public bool m_useForcedLanguage;
    public Localization.Language m_forcedLanguage;

    public LocalizedAsset[] m_LocalizedAssets;

    public Image m_parentImage;
    public MeshRenderer m_parentMeshRenderer;

	// Use this for initialization
	void Start ()
    {
        apply();
	}

    void apply()
    {
        if(m_parentImage != null || m_parentMeshRenderer != null)
        {
            Material sourceMat = null;

            //Select the material from language
            foreach(LocalizedAsset localAssKvp in m_LocalizedAssets)
            {
                if(localAssKvp.m_language == Localization.Strings.CurrentLanguage)
                {
                    // The loop does not stop at a match, so if several entries share a language,
                    // the last one wins.
                    sourceMat = localAssKvp.m_material;
                }
            }


            // Null here covers both "no entry for this language" and "matching entry with no
            // material"; in either case the targets keep their current materials.
            if (sourceMat != null)
            {
                // Only a renderer with exactly one material is changed; multi-material renderers
                // are left alone.
                if (m_parentMeshRenderer != null && m_parentMeshRenderer.materials.Length == 1)
                {
                    m_parentMeshRenderer.materials[0] = sourceMat;
                    m_parentMeshRenderer.material = sourceMat;
                }

                if(m_parentImage != null)
                {
                    m_parentImage.material = sourceMat;
                }
            }                
        }
    }

	// Update is called once per frame
	void Update ()
    {
	
	}
}
