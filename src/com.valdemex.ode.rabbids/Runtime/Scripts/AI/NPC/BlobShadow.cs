using UnityEngine;

public class BlobShadow : MonoBehaviour
{
    /// <summary>
    /// Serialized because OnValidate runs only in the editor, so builds rely on the value stored
    /// here.
    /// </summary>
    [SerializeField, HideInInspector] private Renderer m_blobRenderer;
    public GameObject m_blob;
    public float absoluteFloorPosition;
    private Material m_sharedMat;
    private Quaternion m_blobInitialRotation;
    public LayerMask m_mask;
    public float distanceMax = 2;
    public float collisionOffset = 0.01f;
    public float sizeMin = 1;
    public float sizeMax = 2;
    public float onGroundOffset = 0.0001f;
    public float alphaMax = 0.5f;    //alpha max atteint etant au sol
    public bool useRaycasting = true;

    private void OnValidate()
    {
        // Needs m_blob assigned, otherwise the GetComponent call fails.
        m_blobRenderer = m_blob.GetComponent<Renderer>();
    }

    void Start()
    {
        // Renderer.material gives this renderer its own material instance, so alpha changes here
        // do not touch other blobs.
        m_sharedMat = m_blobRenderer.material;
        // The world rotation is captured once and reapplied every frame, so the blob ignores its
        // parent's rotation.
        m_blobInitialRotation = m_blob.transform.rotation;
    }

    private float findCollision(bool _raycastScenesObjects, Vector3 _rayPosition)
    {
        if (_raycastScenesObjects)
        {
            // Starting slightly above the object still catches a surface level with it; the extra
            // 0.1 on the range lets hits just past distanceMax be found and then hidden.
            _rayPosition.y += collisionOffset;
            RaycastHit hit; Ray ray = new Ray(_rayPosition, Vector3.down);
            if (Physics.Raycast(ray, out hit, distanceMax + 0.1f, (int)m_mask))
            {
                return hit.point.y;
            }
        }
        // Used when raycasting is off or nothing in the mask is hit.
        return absoluteFloorPosition;
    }

    private void Update()
    {
        // A disabled renderer is never visible, so this skip only applies to enabled blobs that
        // are off screen; disabled ones keep updating so they can come back.
        if (m_blobRenderer.enabled && !m_blobRenderer.isVisible)
        {
            return;
        }

        Vector3 objP = transform.position;
        Vector3 floorPos = objP;
        //trouver la collision au dessous
        floorPos.y = findCollision(useRaycasting, objP);

        float hauteur = objP.y - floorPos.y;

        //out of range --> desactivate
        if (hauteur > distanceMax)
        {
            m_blobRenderer.enabled = false;
            return;
        }

        floorPos.y += onGroundOffset;
        //assigner la position d'ombre
        m_blob.transform.position = floorPos;
        //conserver la rotation (fixée sur l'axe Y)
        m_blob.transform.rotation = m_blobInitialRotation;

        //interpoler entre 0 et 1 selon l'intervalle de distance max
        float lerpFactor = hauteur / distanceMax;

        //evaluer la distance en lerp inverse
        float invlerp = 1 - lerpFactor;
        //definir l'alpha	

        //si le shadow renderer a un material
        if (m_sharedMat)
        {
            Color col = m_sharedMat.color;
            // Example: distanceMax 2, height 0.5 gives lerpFactor 0.25 and invlerp 0.75, so alpha
            // is 0.75 * 0.5 = 0.375.
            col.a = invlerp * alphaMax;
            m_sharedMat.color = col;
        }

        // With the same numbers and sizes 1 to 2: 0.75 * 1 + 0.25 * 2 = 1.25, so the blob grows as
        // the object rises.
        float newSize = ((invlerp * sizeMin) + (lerpFactor * sizeMax));
        Vector3 shadowScale = new Vector3(newSize, newSize, newSize);

        //ajuster la taille du blob selon la distance
        m_blob.transform.localScale = shadowScale;

        //re-activer le component, la position d'Y est valide
        if (!(m_blobRenderer.enabled))
        {
            m_blobRenderer.enabled = true;
        }
    }

}
