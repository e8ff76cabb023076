/*
 * Chameleon tool. With nothing caught, use throws the tongue to catch an object, which becomes the
 * munition; with munition, use shoots it. The caught object lives on the ChameleonThrowTongue
 * component, so currentMunition reads and writes that shared state. Update drives the player's
 * reticle from tongue range and munition type. A global GrabEvent listener releases the munition
 * when something takes it. Disabling drops what is held, and OnEnable can reload chameleonDrop's
 * stored projectile.
 */
using UnityEngine;
using MallMiniGame;


public class itemChameleonGun : usableItem
{
	public Transform chameleonCont { get; private set; }
	
	public ChameleonAnimation anim;
	[SerializeField] private ChameleonThrowTongue chameleonThrowTongue;
	[SerializeField] private ChameleonShoot chameleonShoot;
	[SerializeField] private ChameleonDrop chameleonDrop;
	[SerializeField] private ChameleonSFX chameleonSFX;
	[SerializeField] private float maxTongueDistance;
	
	private RaycastHit remoteHitTransform;
	
	private bool reticleIsActive = false;
	/// <summary>
	/// Static, so all chameleon guns share it; each Start overwrites it with its own PoolManager.
	/// </summary>
	public static MallMiniGame.PoolManager poolManager { get; private set; }
	
	private bool forceReticleTrue = false;
	public float MaxTongueDistance { get { return  maxTongueDistance; } }
	
	public bool HasMunition { get { return currentMunition != null; } }
	
	public override bool IsGrabAllowed()
	{
		return !HasMunition;
	}
	
	public bool HasProjectile()
	{
		if (currentMunition == null)
		{
			return false;
		}
		
		// True only when the munition has neither a BaseProjectile nor a TommyGunProjectile
		// component.
		return (currentMunition.gameObject.GetComponent<BaseProjectile>() == null && currentMunition.gameObject.GetComponent<TommyGunProjectile>() == null);
	}
	
	public GameObject CurrentMunition
	{
		get
		{
			return (currentMunition != null ? currentMunition.gameObject : null);
		}
	}
	
	public CatchedTransform currentMunition { get { return chameleonThrowTongue.catchedTransform; } set { chameleonThrowTongue.catchedTransform = value; } }

	void Start()
	{
		EventManager.Instance.RegisterListener<GrabEvent>(OnGrabEventBroadcast);
		poolManager = GetComponent<MallMiniGame.PoolManager>();

		if(!chameleonThrowTongue.tongueIsThrowing)
			anim.Play (anim.idleAnimation);

		initialisation();
		m_useLineRenderer = false;
		m_useReticule = false;
	}
	
	protected override void OnEnable()
	{
		base.OnEnable();
		BaseProjectile.OnSpawnDeflagrationAreaEvent += SpawnDeflagrationArea;
		ChameleonObjectThrownFX.ObjectThrownFXEvent += PlayObjectImpact;
		
		if (!chameleonThrowTongue.tongueIsThrowing)
		{
			
			if (chameleonDrop.storedProjectile == null)
			{
				anim.Play(anim.idleAnimation);
			}
			else
			{
				// A projectile stored by an earlier drop is reloaded silently: swallow idle pose,
				// texture picked by the object's name, and no grab animation. The store is then
				// cleared so it is not restored twice.
				anim.Play(anim.swallowAnimationIdle);
				
				chameleonThrowTongue.materialController.SetTexture(chameleonDrop.storedProjectile.name);
				GiveMunition (chameleonDrop.storedProjectile.gameObject, true);
				chameleonDrop.storedProjectile = null;
			}
		}
		else
		{
			// A tongue still out when the tool is re-enabled is pulled back instead.
			chameleonThrowTongue.ThrowTongueBack();
		}
		
		if (chameleonCont == null)
			chameleonCont = new GameObject("ChameleonCont").transform;
	}
	
	protected override void OnDisable()
	{
		// Anything held is dropped before the event handlers are removed.
		if(CurrentMunition != null)
			chameleonDrop.Drop();
		
		BaseProjectile.OnSpawnDeflagrationAreaEvent -= SpawnDeflagrationArea;
		ChameleonObjectThrownFX.ObjectThrownFXEvent -= PlayObjectImpact;
		forceReticleTrue = false;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (EventManager.Instance != null)
		{
			EventManager.Instance.UnregisterListener<GrabEvent>(OnGrabEventBroadcast);
		}
	}
	
	public override void use()
	{
		base.use();

		// Input is ignored while a shot or a tongue throw is in progress.
		if(!chameleonShoot.isShooting && !chameleonThrowTongue.tongueIsThrowing)
		{
			if (!HasMunition)
				chameleonThrowTongue.Execute();
			else
				chameleonShoot.Execute();
		}
	}
	
	protected override void Update()
	{
		base.Update();
	
		if(m_userIsPlayer)
		{
			remoteHitTransform = RaycastManager.Instance.GetRemoteRaycastHit();
			
			// Once forced, the reticle stays shown until the munition is gone and no shot is
			// running.
			if(forceReticleTrue)
			{
				reticleIsActive = true;
				RaycastManager.Instance.ShowReticuleDisplay(true);
				if (CurrentMunition == null && !chameleonShoot.isShooting)
					forceReticleTrue = false;
			}
			else if (remoteHitTransform.transform == null || CurrentMunition != null || chameleonThrowTongue.tongueIsThrowing || chameleonShoot.isShooting)
			{
				// Holding a TommyGun or a Missile latches forceReticleTrue, so from the next frame
				// the first branch shows the reticle; any other munition or busy state hides it.
				if (CurrentMunition != null && (CurrentMunition.GetComponent<TommyGun>() != null || CurrentMunition.GetComponent<Missile>() != null))
				{
					forceReticleTrue = true;
					reticleIsActive = true;
				}
				else
				{
					reticleIsActive = false;
					RaycastManager.Instance.ShowReticuleDisplay(false);
				}
			}
			else
			{
				// Active only within tongue range: with maxTongueDistance 5, a hit 4.2 units from
				// the tongue makes the reticle active and one at 6 does not, though both keep it
				// displayed.
				reticleIsActive = Vector3.Distance(chameleonThrowTongue.tonguePosition, remoteHitTransform.point) <= maxTongueDistance;
				RaycastManager.Instance.ShowReticuleDisplay(true);
			}
			
			SetReticleInteractive(RaycastManager.Instance.GetRemoteRaycastHit().transform);
		}
	}
	
	private void SetReticleInteractive(Transform _transformHit)
	{
		// Interactive objects reflect the range check, and a PlayerInteractive object uses its
		// Stanag's DisplayNextItem result; anything else, or no hit, shows no interaction.
		if (_transformHit != null)
		{
			if (_transformHit.gameObject.layer == (int)Constant.Layer.Interactive)
			{
				RaycastManager.Instance.m_reticleDisplay.setReticleInteraction(reticleIsActive);
			}
			else if (_transformHit.gameObject.layer == (int)Constant.Layer.PlayerInteractive)
			{
				Stanag stanagPainting = _transformHit.gameObject.GetComponent<Stanag>();
				
				if (stanagPainting != null)
				{
					RaycastManager.Instance.m_reticleDisplay.setReticleInteraction(stanagPainting.DisplayNextItem());
				}
				else
				{
					RaycastManager.Instance.m_reticleDisplay.setReticleInteraction(false);
				}
			}
			else
			{
				RaycastManager.Instance.m_reticleDisplay.setReticleInteraction(false);
			}
		}
		else
		{
			RaycastManager.Instance.m_reticleDisplay.setReticleInteraction(false);
		}
	}

	
	//================================== COMMAND ACTIONS FUNCTION =============================================
	
	public void GiveMunition(GameObject _munition, bool _skipGrabAnimation= false)
	{
		// The munition belongs to the player's hand object when the user is the player, and to
		// this gun otherwise.
		GameObject player = GVRHalfHand.Instance.gameObject;
		if(!m_userIsPlayer)
			player = gameObject;

		currentMunition = new CatchedTransform(_munition.transform, player, true);
		
		// Physics is turned off before the tongue attaches the object.
		currentMunition.DisablePhysics();
		
		
		chameleonThrowTongue.CatchObject(_munition);
		
		if (!_skipGrabAnimation)
			anim.CrossFade(anim.grabAnimation, 0.3f);
	}

	public GameObject GrabMunition()
	{
		// Returns whatever chameleonDrop.Execute gives back, or null when nothing is held.
		if (HasMunition)
			return chameleonDrop.Execute();
		
		return null;
	}
	
	public void ThrowTongue(Transform _from)
	{
		if(!HasMunition)
			chameleonThrowTongue.Execute();
	}
	
	public void Shoot()
	{
		if (HasMunition)
			chameleonShoot.Execute();
	}
	
	//================================== POOLMANAGER FUNCTION =============================================
	
	private void SpawnDeflagrationArea(Vector3 _position, float _startRadius, float _endRadius)
	{
		// Takes a pooled ExplosionArea from the shared static pool, which some Start must have set
		// before a projectile raises this event.
		ExplosionArea deflagrationArea = (ExplosionArea)poolManager.GetObjectOfType(typeof(ExplosionArea));
		deflagrationArea.Init(_position, _startRadius, _endRadius, 0.1f);
	}
	
	
	//================================== EVENT OBSERVER FUNCTION ================================================
	
	/// <summary>
	/// Raises the grab event broadcast event.
	/// </summary>
	/// <param name="_event">Event.</param>
	private void OnGrabEventBroadcast(GameplayEvent _event)
	{
		GrabEvent grab = (GrabEvent)_event;
		// Only a take of the exact object held as munition counts. Its original layer is restored
		// and the tongue's shared reference is cleared.
		if(grab.m_take && currentMunition != null && grab.m_grabbedObj == currentMunition.gameObject)
		{
			anim.Play(anim.idleAnimation);

			currentMunition.SetInitLayer ();
			currentMunition = null;
		}
	}
	
	public override void OnGrabEvent(GameObject _who, bool _takeOrDrop) {
		if (_takeOrDrop) {
			OnGrab();
		}
		else {
			OnDrop();
		}
	}
	
	public void OnGrab() {
		// A tool grabbed before its own Start ran initialises itself here.
		if (!m_initialised)
		{
			Start();
		}
		
		m_grabbed = true;
		// Playtime for this tool type is loaded on grab and written back on drop.
		m_timeUsed = SaveData.GetToolPlaytime (m_toolType);
	}
	
	public void OnDrop() {

		m_grabbed = false;
		SaveData.UpdateToolPlaytime (m_toolType, m_timeUsed);
		RaycastManager.Instance.ResetRemoteTransform();
	}

	public void PlayThrowTongue()
	{
		AkSoundEngine.PostEvent(chameleonSFX.wwiseThrowTongueID, gameObject);
	}
	
	public void PlayGrabObject()
	{
		AkSoundEngine.PostEvent(chameleonSFX.wwiseGrabObjectID, gameObject);
	}
	
	public void PlayThrowObject()
	{
		AkSoundEngine.PostEvent(chameleonSFX.wwiseThrowObjectID, gameObject);
	}
	
	public void PlaySwallowObject()
	{
		AkSoundEngine.PostEvent(chameleonSFX.wwiseSwallowObjectID, gameObject);
	}
		
	public void PlayObjectImpact(GameObject _gameObject)
	{
		// Unlike the other sound hooks, the impact sound is posted on the object that was hit.
		AkSoundEngine.PostEvent(chameleonSFX.wwiseObjectImpactID, _gameObject);
	}
	
	public void PlayBadTaste()
	{
		AkSoundEngine.PostEvent(chameleonSFX.wwiseBadTasteID, gameObject);
	}
}
