/*
 * Fires pooled plunger projectiles along the controller's aim. One projectile from m_plungerPool
 * is kept kinematic, without collisions, and snapped to the gun tip each frame. A touch moves it
 * just ahead of the gun, hands it to physics with an impulse, and takes a fresh one from the pool.
 * Update follows the GVRProxy orientation and refreshes the hovered object by raycast; the pool is
 * flushed when the gun is destroyed.
 */
using UnityEngine;
using VRStandardAssets.Utils;

public class SuckerGun : MonoBehaviour
{
    public GameObject m_remotePivot;
    public float m_armLenght;
    public float m_grabbedObjectOffset = 0.3f;
    public float m_launchVelocity = 10.0f;
    public VRInput m_Input;
    public PoolManager m_plungerPool;
    public uint m_nbPreAlloc = 100;
    [SerializeField] private LayerMask m_ExclusionLayers;
    public ReticleDisplay m_remoteReticule;

    GameObject m_hoveredObject;
    LineRenderer m_lineRenderer;
    GameObject m_curProjectile;

    float m_rayLenght = 25f;

    void Start ()
	{
        m_lineRenderer = GetComponent<LineRenderer> ();

        // The inspector value is overwritten, so the pool is told to preallocate 100.
        m_nbPreAlloc = 100;
        m_plungerPool.SetNbPreAlloc(m_nbPreAlloc);

        // Create current projectile
        m_curProjectile = m_plungerPool.RequestInstance();

        Rigidbody rigidbody = m_curProjectile.GetComponent<Rigidbody>();
        if (rigidbody)
        {
            // While held the projectile neither falls under physics nor collides with anything
            // near the gun.
            rigidbody.isKinematic = true;
            rigidbody.detectCollisions = false;
        }
    }

    void OnDestroy()
    {
        m_plungerPool.Flush();
    }

    void OnEnable ()
    {
        m_Input = VRInput.Instance;
        m_Input.OnCancel += HandleCancel;
        m_Input.OnTouch += HandleTouch;
    }

    void OnDisable ()
    {
        m_Input.OnCancel -= HandleCancel;
        m_Input.OnTouch -= HandleTouch;
    }

    void Update ()
    {
        Quaternion orientation = GVRProxy.Orientation;

        // update remote pivot rotation by gvr sensor
        m_remotePivot.transform.rotation = orientation;

        // update remote rotation by gvr sensor
        gameObject.transform.rotation = orientation;

        // update local position in accords with remote pivot
        Vector3 localPosition = m_remotePivot.transform.position + m_remotePivot.transform.forward * m_armLenght;
        gameObject.transform.position = localPosition;

        UpdateReticleRayCast();
        UpdateCurProjectile();
    }

    void UpdateReticleRayCast ()
    {
        if (!m_remoteReticule) {
            return;
        }

        Transform _trRoot = gameObject.transform;

        Ray _ray = new Ray (_trRoot.position, _trRoot.forward);
        Debug.DrawRay (_trRoot.position, _trRoot.forward * m_rayLenght, Color.blue, 0.016f);

        RaycastHit _hit;
        float raycastDistance = 100.0f;

        if (Physics.Raycast (_ray, out _hit, m_rayLenght, ~m_ExclusionLayers)) {
            m_remoteReticule.OnCollision (_hit);

            m_hoveredObject = _hit.collider.gameObject;
            raycastDistance = _hit.distance;
        }
        else {
            m_hoveredObject = null;
        }

        // Endpoints are still computed, but the renderer is left disabled here and again in
        // UpdateCurProjectile.
        m_lineRenderer.enabled = false;
        m_lineRenderer.SetPosition(0, _trRoot.position);
        m_lineRenderer.SetPosition(1, _trRoot.position + _trRoot.forward * raycastDistance);
    }

    void UpdateCurProjectile ()
    {
        if (!m_curProjectile)
            return;

        m_curProjectile.transform.position = gameObject.transform.position;
        m_curProjectile.transform.rotation = gameObject.transform.rotation;

        m_lineRenderer.enabled = false;
    }

    void HandleTouch ()
    {
        if (m_curProjectile)
        {
            // Launch point lies m_grabbedObjectOffset beyond the gun tip: with arm 0.5 and offset
            // 0.3 it is 0.8 units from the pivot.
            Vector3 newObjectPos = m_remotePivot.transform.position + m_remotePivot.transform.forward * (m_grabbedObjectOffset + m_armLenght);
            m_curProjectile.transform.position = newObjectPos;
            m_curProjectile.transform.rotation = gameObject.transform.rotation;

            Rigidbody rigidbody = m_curProjectile.GetComponent<Rigidbody>();
            if (rigidbody)
            {
                // Collisions and physics are switched on before the impulse so the plunger flies
                // and can hit things.
                rigidbody.isKinematic = false;
                rigidbody.detectCollisions = true;
                rigidbody.AddForce(m_remotePivot.transform.forward * m_launchVelocity, ForceMode.Impulse);
            }

            // The replacement is reset through its PlungerBehavior and made kinematic without
            // collisions, matching the state Start gives the first projectile.
            m_curProjectile = m_plungerPool.RequestInstance();
            m_curProjectile.GetComponent<PlungerBehavior>().Reset();
            rigidbody = m_curProjectile.GetComponent<Rigidbody>();
            if (rigidbody)
            {
                rigidbody.isKinematic = true;
                rigidbody.detectCollisions = false;
            }
        }
    }

    void HandleCancel()
    {
        if (StaticPrefabSingleton.s_instance == null)
        {
            loadingManager.Instance.ReloadScene();
        }
    }
}
