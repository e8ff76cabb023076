/*
 * Plunger launcher fed by a pool. One plunger is kept loaded, kinematic and without collisions,
 * and it follows the cannon each frame. Use fires it along the cannon, with speed scaled by the
 * parent's size, then takes the next plunger from the pool and blocks firing for 0.1 seconds
 * before showing it. The pool is preallocated at start and flushed on destroy.
 */
using UnityEngine;
using System.Collections;

public class itemSuckerGun : usableItem {
	public PoolManager m_plungerPool;
	public float m_grabbedObjectOffset = 0.3f;
	public float m_launchVelocity = 10.0f;
	public uint m_nbPreAlloc = 10;
	[WwiseID] public string wwiseIdShoot;
	[WwiseID] public string wwiseIdRefill;
	[SerializeField] public GameObject m_canonObject;

	
	private GameObject m_curProjectile = null;
	private bool m_shootAvailable = true;

	void Start() {
		initialisation();
		
		m_plungerPool.SetNbPreAlloc(m_nbPreAlloc);
		
		m_curProjectile = m_plungerPool.RequestInstance();
		Rigidbody rb = m_curProjectile.GetComponent<Rigidbody>();
		if(rb)
		{
			rb.isKinematic = true;
			// Kept kinematic and without collisions while carried; activate turns both back on
			// when it fires.
			rb.detectCollisions = false;
		}
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		m_plungerPool.Flush();
	}
	
	protected override void Update()
	{
		base.Update();
		UpdateCurProjectile();
	}
	
	public override void use() {
		// During the cooldown, base.use is skipped as well.
		if (m_shootAvailable) {
			base.use();
			activate();
		}
	}
	
	public void activate() {
		if (!isActionActive()) {
			return;
		}
		
		if (m_curProjectile) {
			Vector3 targetPosition = transform.position + transform.forward * m_grabbedObjectOffset * transform.parent.localScale.x;
			m_curProjectile.transform.position = targetPosition;
			m_curProjectile.transform.rotation = gameObject.transform.rotation;
			
			Rigidbody rb = m_curProjectile.GetComponent<Rigidbody>();
			if (rb) {
				rb.isKinematic = false;
				rb.detectCollisions = true;
				rb.AddForce(m_canonObject.transform.forward * m_launchVelocity * transform.parent.localScale.x, ForceMode.VelocityChange);
				//compensate additional gravity due to size change
				float compensatedGravity = 9.81f * transform.parent.localScale.x;
				// Adds 9.81 × (1 − scale) upward: 4.905 at parent scale 0.5, and nothing at scale
				// 1.
				rb.AddForce(Constant.Vector3.up * (9.81f - compensatedGravity), ForceMode.Force);
			}
			
			m_curProjectile = m_plungerPool.RequestInstance();
			//reset plunger behavior
			PlungerBehavior plungerBehavior = m_curProjectile.GetComponent<PlungerBehavior>();
			plungerBehavior.Reset();
			// The pooled plunger's current scale is multiplied by the parent's scale.
			m_curProjectile.transform.localScale = m_curProjectile.transform.localScale * transform.parent.localScale.x;
			
			//Hide item, real rigidbody activated as soon as changing position
			Vector3 tmpPos = Constant.Vector3.zero;
			tmpPos.x = 1000.0f;
			m_curProjectile.transform.position = tmpPos;
			rb = m_curProjectile.GetComponent<Rigidbody>();
			if (rb) {
				rb.isKinematic = true;
				rb.detectCollisions = false;
			}

			// The shot sound plays only when a Wwise ID is set.
			if (wwiseIdShoot.Length > 0)
			{
				AkSoundEngine.PostEvent(wwiseIdShoot, gameObject);
			}

			StartCoroutine(PrepareNextPlunger());
		}
	}
	
	private IEnumerator PrepareNextPlunger() {
		// The new plunger stays inactive and use is refused for 0.1 seconds.
		m_shootAvailable = false;
		m_curProjectile.SetActive(false);
		yield return Yielders.Get(0.1f);
		m_shootAvailable = true;
			
		//restore visibility
		if (m_show) {
			m_curProjectile.SetActive(true);
		} else {
			m_curProjectile.SetActive(false);
		}

		if (wwiseIdRefill.Length > 0)
		{
			AkSoundEngine.PostEvent(wwiseIdRefill, gameObject);
		}
	}
	
	private void UpdateCurProjectile() {
		if (!m_curProjectile) {
			return;
		}
		
		// Keeps the loaded plunger oriented with the cannon every frame.
		m_curProjectile.transform.rotation = m_canonObject.transform.rotation;
		m_curProjectile.transform.localPosition = m_canonObject.transform.position;
	}
	
	//Define item behavior when grabbed/dropped
	public override void OnGrabEvent(GameObject _who, bool _takeOrDrop) {
		if (_takeOrDrop) {
			OnGrab();
		}
		else {
			OnDrop();
		}
	}
	
	public void OnGrab() {
		if (!m_initialised)
		{
			// A tool grabbed before Start ran initialises here, which also preallocates the pool
			// and loads a plunger.
			Start();
		}
		m_grabbed = true;
		m_timeUsed = SaveData.GetToolPlaytime (m_toolType);
	}
	
	public void OnDrop() {
		
		m_grabbed = false;
		SaveData.UpdateToolPlaytime (m_toolType, m_timeUsed);
		RaycastManager.Instance.ResetRemoteTransform();
	}
	//=============== SHOW/HIDE ITEM =======================================
	//Hide not only the gameobject but also the tool currently used
	//so that another tool can be added in the future, without complicated coding
	
	public override void showItem(bool _show) {
		base.showItem(_show);
		if (m_curProjectile) {
			if (_show) {
				//special case: m_curProjectile get instanciated after being displayed at least once, and is not re-instantiated after being reactivated
				if (!m_shootAvailable) {
					// Completes a pending cooldown: firing is re-enabled and the refill sound
					// plays.
					m_shootAvailable = true;
					
					//restore visibility
					if (m_show) {
						m_curProjectile.SetActive(true);
					} else {
						m_curProjectile.SetActive(false);
					}
					
					if (wwiseIdRefill.Length > 0)
					{
						AkSoundEngine.PostEvent(wwiseIdRefill, gameObject);
					}
				}
				
				// Whichever branch ran above, a shown tool ends with its plunger active.
				m_curProjectile.SetActive(true);
			} else {
				m_curProjectile.SetActive(false);
			}
		}
	}
}
