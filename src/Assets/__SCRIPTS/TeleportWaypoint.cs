/*
 * Drives one teleport destination: it listens for teleport events, switches four sets of scene
 * objects when the player arrives or leaves, and runs the waypoint's visual cues. Reset shows or
 * hides the halo and realigns the rotation clue. StartRotation turns on the clue meshes, the
 * active halo and the pointer line, after which Update keeps the clue matched to the camera's
 * local rotation on the chosen axes and casts the pointer ray. While the halo is shown, a random
 * timer replays a flicker animation.
 */
using UnityEngine;
using System.Collections.Generic;

public class TeleportWaypoint : MonoBehaviour 
{
	[HeaderAttribute("Objects Active When Player Is Here")]
	public GameObject[] m_TeleportHere_Activation;
	public GameObject[] m_TeleportAway_Desactivation;
	[HeaderAttribute("Objects Not Active When Player Is Here")]
	public GameObject[] m_TeleportHere_Desactivation;
	public GameObject[] m_TeleportAway_Activation;

	public Transform[] m_bestFrontPos;
	public Transform[] m_bestFrontPos_LeftHanded;
	public Transform[] m_giantPlayerPos;
	/// <summary>
	/// One slot per m_giantPlayerPos entry, all null when Start runs.
	/// </summary>
	[System.NonSerialized]		public NPC_Controller[]			m_giantPlayerPosIsFree; 
	[HideInInspector]	public List<TeleportWaypoint>	m_waypointsLinked;
	public GameObject[]				m_linkedWaypoints;

	public GameObject				m_rotationClue;
	public ParticleSystem			m_halo;
	public ParticleSystem 			m_activeHalo;
	public MeshRenderer[]			m_rotationMesh;
	public LineRenderer				m_lineRenderer;
	public LayerMask				m_ExclusionLayers;
	/// <summary>
	/// Indexed 0 to 2 for x, y and z, so it needs at least three entries. A true entry copies that
	/// camera Euler angle onto the rotation clue; a false one uses 0.
	/// </summary>
	public bool[]					m_rotationAxisApplied;
	[WwiseID]
	public string					m_eventTeleportPoint;
	
	public Animation				m_animComponent;
	public AnimationClip			m_appearAnim;
	public AnimationClip			m_flickerAnim;

	private List<MeshRenderer>		m_haloRenderer;
	private List<ParticleSystem>	m_haloParticles;
	private List<ParticleSystem>	m_activeHaloParticles;
	private bool					mb_rotationStarted			= false;
	private bool					mb_haloDisplayed 			= false;
	private float					m_flickerTimer				= 0f;
	/// <summary>
	/// Tracks arrival so OnTeleport toggles the object sets only on a change, not on every event.
	/// </summary>
	private bool					m_playerIsHere				= false;

	public float					m_flickerMinRange			= 5f;
	public float					m_flickerMaxRange			= 15f;

	private void Start()
	{
		//set up teleportPlace    
		m_giantPlayerPosIsFree= new NPC_Controller[m_giantPlayerPos.Length];
		for(int i=0 ; i < m_giantPlayerPosIsFree.Length ; ++i)
			m_giantPlayerPosIsFree[i] = null;

		itemTeleportGun.OnTeleportToWaypointEvent += OnTeleport;
		// If the player already stands here when this object starts, the teleport event came
		// before the subscription, so the arrival state is applied directly.
		if (GVRHalfHand.Instance.m_curWaypoint == this)
			OnTeleport(gameObject);
	}

	private void OnDestroy()
	{
		itemTeleportGun.OnTeleportToWaypointEvent -= OnTeleport;
	}

	/// <summary>
	/// A teleport to this waypoint applies the Here sets, and a teleport to any other waypoint
	/// applies the Away sets, each only if the player's presence changed. A null waypoint changes
	/// nothing.
	/// </summary>
	private void OnTeleport(GameObject _waypoint)
	{ 
		if (_waypoint != null)
		{
			if (_waypoint == gameObject)
			{
				if (!m_playerIsHere)
				{
					foreach (GameObject obj in m_TeleportHere_Activation)
						obj.SetActive(true);
					foreach (GameObject obj in m_TeleportHere_Desactivation)
						obj.SetActive(false);
				}
				m_playerIsHere = true;
			}
			else
			{
				if (m_playerIsHere)
				{
					foreach (GameObject obj in m_TeleportAway_Desactivation)
						obj.SetActive(false);
					foreach (GameObject obj in m_TeleportAway_Activation)
						obj.SetActive(true);
				}
				m_playerIsHere = false;
			}
		}
	}

	public void PlayActiveFX()
	{
		m_activeHalo.Play();
	}

	public void StopActiveFX()
	{
		m_activeHalo.Stop();
		m_activeHalo.Clear();
	}

	public void PlayInactiveFX()
	{
		m_halo.Play();
	}

	public void StopInactiveFX()
	{
		m_halo.Stop();
	}

	/// <summary>
	/// Realigns the rotation clue to the camera, hides the clue meshes and the line, and stops the
	/// active halo. The halo itself switches only when _displayHalo differs from its current state,
	/// and the renderer and particle lists are built on the first such switch.
	/// </summary>
	public void Reset(bool _displayHalo)
	{
		// If not enabled, then don't need to update VFX states
		if (!gameObject.activeSelf)
			return ;

		Vector3 vRot = new Vector3(
			m_rotationAxisApplied[0]? Camera.main.transform.localRotation.eulerAngles.x : 0,
			m_rotationAxisApplied[1]? Camera.main.transform.localRotation.eulerAngles.y : 0,
			m_rotationAxisApplied[2]? Camera.main.transform.localRotation.eulerAngles.z : 0);
		m_rotationClue.transform.localRotation = Quaternion.Euler(vRot);
		for (int i = 0; i < m_rotationMesh.Length; ++i)
			m_rotationMesh[i].enabled = false;
		mb_rotationStarted = false;
		m_lineRenderer.enabled = false;

		if (m_activeHaloParticles != null)
		{
			for (int i = 0; i < m_activeHaloParticles.Count; ++i)
			{
				m_activeHaloParticles[i].Stop();
				m_activeHaloParticles[i].Clear();
			}
		}

		if (mb_haloDisplayed == _displayHalo)
			return ;
		mb_haloDisplayed = _displayHalo;

		if (m_haloRenderer == null)
		{
			m_haloRenderer = new List<MeshRenderer>();
			m_halo.GetComponentsInChildren<MeshRenderer>(m_haloRenderer);
		}
		if (m_haloParticles == null)
		{
			m_haloParticles = new List<ParticleSystem>();
			m_halo.GetComponentsInChildren<ParticleSystem>(m_haloParticles);
			m_haloParticles.Add(m_halo);
		}
		if (m_activeHaloParticles == null)
		{
			m_activeHaloParticles = new List<ParticleSystem>();
			m_activeHalo.GetComponentsInChildren<ParticleSystem>(m_activeHaloParticles);
			m_activeHaloParticles.Add(m_activeHalo);
		}

		for(int i = 0 ; i < m_haloRenderer.Count ; i++)
			m_haloRenderer[i].enabled = _displayHalo;
		for(int i = 0 ; i < m_haloParticles.Count ; i++)
		{
			if(_displayHalo)
			{
				if(m_animComponent)
				{
					m_animComponent.clip = m_appearAnim;
					m_animComponent.Play();
				}
				m_haloParticles[i].Play();
				// Showing the halo arms the flicker timer with a random delay, for example 9
				// seconds between the default 5 and 15.
				m_flickerTimer = Random.Range(m_flickerMinRange, m_flickerMaxRange);
			}
			else
			{
				if(m_animComponent)
					m_animComponent.Stop();
				m_haloParticles[i].Stop();
				m_haloParticles[i].Clear();
			}
		}
	}

	/// <summary>
	/// Runs at most once until the next Reset clears mb_rotationStarted. It needs
	/// m_activeHaloParticles, which a Reset that switched the halo state has built.
	/// </summary>
	public void StartRotation(Quaternion _initRotation)
	{
		if (mb_rotationStarted)
			return ;
		AkSoundEngine.PostEvent(m_eventTeleportPoint, gameObject);
		mb_rotationStarted = true;

		Vector3 vRot = new Vector3(
			m_rotationAxisApplied[0]? Camera.main.transform.localRotation.eulerAngles.x : 0,
			m_rotationAxisApplied[1]? Camera.main.transform.localRotation.eulerAngles.y : 0,
			m_rotationAxisApplied[2]? Camera.main.transform.localRotation.eulerAngles.z : 0);
		m_rotationClue.transform.localRotation = Quaternion.Euler(vRot);
		for (int i = 0; i < m_rotationMesh.Length; ++i)
			m_rotationMesh[i].enabled = true;

		for (int i = 0; i < m_activeHaloParticles.Count; ++i)
		{
			m_activeHaloParticles[i].Play();
		}
		m_lineRenderer.enabled = true;
	}

	internal void Enable()
	{
		gameObject.SetActive(true);
	}

	internal void Disable()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Clearing the flag makes the next Reset(true) after re-enabling redo the halo setup instead
	/// of returning early.
	/// </summary>
	private void OnDisable()
	{
		mb_haloDisplayed = false;
	}

	private void Update()
	{
		if( mb_rotationStarted)
		{
			Vector3 vRot = new Vector3(
				m_rotationAxisApplied[0]? Camera.main.transform.localRotation.eulerAngles.x : 0,
				m_rotationAxisApplied[1]? Camera.main.transform.localRotation.eulerAngles.y : 0,
				m_rotationAxisApplied[2]? Camera.main.transform.localRotation.eulerAngles.z : 0);
			m_rotationClue.transform.localRotation = Quaternion.Euler(vRot);
			UpdateLineRenderer();
		}

		// Counts down only while the halo is shown. At zero it re-arms with a new random delay and
		// plays the flicker clip, so with the defaults a flicker repeats every 5 to 15 seconds.
		if(mb_haloDisplayed && m_flickerTimer > 0f)
		{
			m_flickerTimer -= Time.deltaTime;
			if(m_flickerTimer <= 0f)
			{
				m_flickerTimer = Random.Range(m_flickerMinRange, m_flickerMaxRange);
				if(m_animComponent)
				{
					m_animComponent.clip = m_flickerAnim;
					m_animComponent.Play();
				}
			}
		}
	}

	/// <summary>
	/// Draws the pointer from the clue along its forward axis to the first hit within 100 units,
	/// ignoring m_ExclusionLayers through the inverted mask. With no hit, the line is the full 100
	/// units.
	/// </summary>
	private void UpdateLineRenderer()
	{
		Transform transform = m_rotationClue.transform;
		Ray ray = new Ray(transform.position, transform.forward);
		RaycastHit hit;
		float rayDist = 100f;
		if (Physics.Raycast(ray, out hit, 100.0f, ~(int)m_ExclusionLayers))
			rayDist = hit.distance;
		
		m_lineRenderer.SetPosition(0, transform.position);
		m_lineRenderer.SetPosition(1, transform.position + transform.forward * rayDist);
	}
}
