/*
 * Returns an item to its starting pose when it has been dropped and lost, or when its instrument's
 * organ calls for a respawn. Grab state comes from the object's own GameplayEventSystem and from
 * global GrabEvents about this object sent by anyone but the player's hand. After a drop,
 * WaitingDrop waits for the item to move and then slow down, and respawns it if flagged. An
 * OrganicRespawnEvent for the item's instrument starts a loop that keeps resetting it until it is
 * played while the player holds it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RespawnItem : MonoBehaviour {
	public GameObject m_smokeFXPrefab;
	public float m_delaiBeforeRespawnAfterSlowDown = 0.5f;
	Vector3 m_initialPosition;
	Quaternion m_initialOrientation;
	bool m_dropped = false;
	bool m_grabbed = false;
	private Rigidbody m_rigidBody;
	bool initDone = false;
	private bool m_INeedToRespawn = false;//as soon as an organ dies, every instrument that play it are in this "list"
	private bool m_grabbedByPlayer = false;
	private GrabEvent m_respawnGrabEvent = null;
	private Coroutine m_respawnCor = null;
	
	private void Start() {
		initialise();
	}
	
	private void OnEnable() {
	}
	
	private void initialise() {
		if (!initDone) {
			initDone = true;
			m_initialPosition = transform.position;
			m_initialOrientation = transform.rotation;
			
			m_rigidBody = GetComponent<Rigidbody>();
			
			Transform player = Camera.main.transform.parent;
			
			GameplayEventSystem eventSystem = gameObject.GetComponent<GameplayEventSystem>();
			eventSystem.RegisterListener<GrabEvent>(OnGrabEvent);
			eventSystem.RegisterListener<RespawnEvent>(OnRespawnEvent);
			
			EventManager.Instance.RegisterListener(typeof(OrganicRespawnEvent), OnOrganicRespawnEvent);
			
			EventManager.Instance.RegisterListener(typeof(GrabEvent), OnGrabEventRabbid);
			
			// Registers one smoke effect instance with the FX pool.
			FXPoolManager.Instance.RegisterFX(m_smokeFXPrefab, 1);
		}
	}
	
	private void OnDestroy()
	{
		FXPoolManager.Instance.UnregisterFX(m_smokeFXPrefab);
		EventManager.Instance.UnregisterListener(typeof(OrganicRespawnEvent), OnOrganicRespawnEvent);
		EventManager.Instance.UnregisterListener(typeof(GrabEvent), OnGrabEventRabbid);
		if (m_respawnCor != null) {
			// The respawn loop runs on the player's hand object, so it is stopped there.
			GVRHalfHand.Instance.StopCoroutine(m_respawnCor);
		}
	}
	
	private void Update() {
		if (!m_grabbed && !m_dropped)
		{
			// While the item is free, a squared speed above 0.01 (faster than 0.1 units per
			// second) counts as a drop.
			if (m_rigidBody.velocity.sqrMagnitude > 0.01f)
			{
				m_dropped = true;
				StartCoroutine(WaitingDrop());
			}
		}
	}
	
	private IEnumerator WaitingDrop() {
		// Waits until the body is awake and flagged as dropped, then until its squared speed falls
		// to 0.35 or less, about 0.59 units per second.
		while (!m_dropped || m_rigidBody.IsSleeping()) {
			yield return 0;
		}
		while ((m_rigidBody.velocity.sqrMagnitude > 0.35f)) {
			yield return 0;
		}
		yield return Yielders.Get(m_delaiBeforeRespawnAfterSlowDown);

		if (m_INeedToRespawn) {
			ReInit();
			// m_dropped is cleared only here, so without a pending respawn Update starts no new
			// wait until the next grab.
			m_dropped = false;
		}
	}
	
	private IEnumerator RespawnCor(ItemMusic itemMusic) {
		while(true) {
			if (!m_grabbedByPlayer) {
				ReInit();
			}

			float timer = 0.0f;
			// Counts 25 seconds, and a play does not restart the count. A play while the player
			// holds the item ends the loop; otherwise the item is reset again when time runs out.
			while ((timer < 25.0f)) {
				yield return null;
				timer += Time.deltaTime;
				if (itemMusic.mb_played) {
					itemMusic.mb_played = false;
					if (m_grabbedByPlayer) {
						yield break;
					}
				}
			}
		}
	}
	
	
	private void ReInit() {
		//only spawn animation when objet is lost and not only fallen
		if ((transform.position - m_initialPosition).sqrMagnitude < 0.05f) {
			return;
		}
		
		FXPoolManager.Instance.PlayFX(m_smokeFXPrefab, transform.position);
		
		if (m_respawnGrabEvent == null)
		{
			m_respawnGrabEvent = new GrabEvent(gameObject, gameObject, true);
		}
		// Announces a take of this object before it is moved; the event is built once and then
		// reused.
		EventManager.Instance.SendEvent(m_respawnGrabEvent);

		transform.position = m_initialPosition;
		transform.rotation = m_initialOrientation;
		m_rigidBody.velocity = Constant.Vector3.zero;
		m_rigidBody.angularVelocity = Constant.Vector3.zero;
		
		Vector3 smokePos = m_initialPosition;
		// The second puff is at the start position, with its height replaced by the organ's
		// height.
		smokePos.y = OrganicOrgan.s_organHeight;
		FXPoolManager.Instance.PlayFX(m_smokeFXPrefab, smokePos);
		
	}

	public void OnGrabEvent(GameplayEvent _event) {
		GrabEvent grabEvent = (GrabEvent)_event;
		
		if (grabEvent.m_sender == this.gameObject)
		{
			return;
		}
		
		if (grabEvent.m_take) {
			OnGrab(grabEvent.m_sender);
		}
		else {
			OnDrop();
		}
	}
	
	public void OnGrabEventRabbid(GameplayEvent _event) {
		GrabEvent grabEvent = (GrabEvent)_event;
		
		if ((grabEvent.m_sender == GVRHalfHand.Instance.gameObject) || (grabEvent.m_grabbedObj != gameObject))
			return;
		
		if (grabEvent.m_take) {
			OnGrab(grabEvent.m_sender);
		}
		else {
			OnDrop();
		}
	}
	
	public void OnRespawnEvent(GameplayEvent _event) {
		if (!m_grabbed) {
			ReInit();
		}
	}
	
	public void OnOrganicRespawnEvent(GameplayEvent _event) {
		OrganicRespawnEvent organicRespawnEvent = (OrganicRespawnEvent)_event;
		
		// Without an ItemMusic the id stays 0, so only an event for instrument 0 flags the item.
		InstrumentItem.InstrumentId instrumentId = 0;
		ItemMusic itemMusic = this.GetComponent<ItemMusic>();
		if (itemMusic) {
			instrumentId = itemMusic.m_instrumentId;
		}

		if (organicRespawnEvent.m_instrumentId == instrumentId) {
			m_INeedToRespawn = true;
		}
		else {
			m_INeedToRespawn = false;
		}
			
		// The loop starts only when the player is not holding the item, and any existing loop is
		// replaced rather than doubled.
		if (!m_grabbed || !m_grabbedByPlayer) {
			if (m_INeedToRespawn && itemMusic) {
				itemMusic.mb_played = false;
				if (m_respawnCor != null) {
					GVRHalfHand.Instance.StopCoroutine(m_respawnCor);
				}
				m_respawnCor = GVRHalfHand.Instance.StartCoroutine(RespawnCor(itemMusic));
			}
		}
	}
	
	private void OnGrab(GameObject _sender) {
		if (_sender == GVRHalfHand.Instance.gameObject) {
			m_grabbedByPlayer = true;
		}
		m_grabbed = true;
		m_dropped = false;
	}
	
	private void OnDrop() {
		m_grabbedByPlayer = false;
		m_dropped = true;
		m_grabbed = false;
		StartCoroutine(WaitingDrop());
	}
}
