/*
 * Holds picked-up objects on a stand: one displayed item spins at the m_FXRotate point while
 * earlier ones wait hidden in a stack, and the newest hidden one is shown again when the display
 * slot empties. enterZone and exitZone switch the active state that gates captureItem and
 * catchItem, start and stop the Wwise loop and toggle the hand's highlight and tool. Each frame
 * the grab and drop particles follow the display and active flags, while grab events, rabbid catch
 * events and the hand's grabbed object release items and re-enable their colliders.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using MallMiniGame;

public class Stanag : MonoBehaviour
{
	#region Inspector
	public GameObject m_FXRotate;
	public GameObject m_FXDrop;
	public GameObject m_FXGrab;
	public Material m_offlineMaterial;

	#region WwiseUI
	[WwiseID]
	public string m_eventPut;

	[WwiseID]
	public string m_eventTake;

	[WwiseID]
	public string m_eventLoop;		

	[WwiseID]
	public string m_eventLoopStop;
	#endregion WwiseUI

	#endregion Inspector
	/// <summary>
	/// Set by EnableStanag; while false, enterZone refuses every call, so the stand cannot become
	/// active through it.
	/// </summary>
	bool m_enabled = true;

	/// <summary>
	/// True between a successful enterZone and exitZone; gates captureItem, catchItem and the hand
	/// highlight.
	/// </summary>
	bool m_active;
	bool m_rotate;
	/// <summary>
	/// True while m_itemdisplayed is shown on the stand; cleared when that item is released or when
	/// enterZone parks it for a new item.
	/// </summary>
	bool m_displayNextItem;

	/// <summary>
	/// Hidden waiting items; the last one pushed is the next one PopNextItemInStanag shows.
	/// </summary>
	Stack<GameObject> m_reserve;
	GameObject m_itemdisplayed;
	Collider m_myCollider;

	ParticleSystem m_particuleGrab;
	ParticleSystem m_particuleDrop;
	/// <summary>
	/// Record whether each particle system was started, so Play and Stop run only on a change
	/// rather than every frame.
	/// </summary>
	bool m_particuleGrabActive;
	bool m_particuleDropActive;

	MeshRenderer m_renderer;
	Material m_defaultMaterial;
	uint m_soundLoop;
	#region Methods

	void Start ()
	{
		// The FX objects are switched on so their particle systems can be fetched, then stopped
		// until updateRotation starts them.
		m_reserve = new Stack<GameObject>();
		m_myCollider = GetComponent<Collider>();

		m_FXGrab.SetActive( true );
		m_FXDrop.SetActive( true );
		m_particuleGrab = m_FXGrab.GetComponent<ParticleSystem>();
		m_particuleDrop = m_FXDrop.GetComponent<ParticleSystem>();
		m_particuleDrop.Stop();
		m_particuleGrab.Stop();

		EventManager.Instance.RegisterListener<GrabEvent>( OnGrabEventBroadcast );
		m_enabled = true;

		// Inside the mall mini-game the stand drops its NavMeshObstacle component.
		if( Mall.Instance != null )
		{
			Destroy( GetComponent<UnityEngine.NavMeshObstacle>() );
		}

		// m_renderer may already be set if EnableStanag ran first; material slot 1 is the one
		// EnableStanag swaps.
		if( !m_renderer )
		{
			m_renderer = GetComponent<MeshRenderer>();
			m_defaultMaterial = m_renderer.materials[ 1 ];
		}
	}

	private void OnEnable()
	{
		Ingredient.OnRabbidCatchIngredientEvent += handleRabbidCatchEvent;

		// On first enable OnEnable runs before Start, while the particle references are still
		// null.
		if( m_particuleDrop )
		{
			m_particuleDrop.Stop();
		}
		if( m_particuleGrab )
		{
			m_particuleGrab.Stop();
		}
	}

	private void OnDisable()
	{
		Ingredient.OnRabbidCatchIngredientEvent -= handleRabbidCatchEvent;
	}

	void Update ()
	{
		// automatically put back the item object if grabbed by the user
		if( m_active && m_itemdisplayed && m_itemdisplayed == GVRHalfHand.Instance.m_grabbedObject )
		{
			releaseItem();
		}

		// m_rotate is forced true every frame, so updateRotation always runs whatever enterZone or
		// exitZone set.
		m_rotate = true;
		if( m_rotate )
		{
			updateRotation();
		}
	}

	/// <summary>
	/// Particle states from the flags: item displayed gives drop off and grab on only when active;
	/// nothing displayed and active gives drop on, grab off; nothing displayed and inactive gives
	/// both off.
	/// </summary>
	private void updateRotation()
	{
		GameObject objectDisplayed = null;
		bool grabPlaying = false;
		bool dropPlaying = true;

		if( m_displayNextItem )
		{
			dropPlaying = false;
			if( m_active )
			{
				grabPlaying = true;
			}

			objectDisplayed = m_itemdisplayed;
			// The displayed item is pinned to the FX point every frame, so physics cannot move it
			// while it is shown.
			objectDisplayed.transform.position = m_FXRotate.transform.position;
		}
		else
		{
			if( !m_active )
			{
				grabPlaying = false;
				dropPlaying = false;
			}
		}

		// grab
		if( grabPlaying && !m_particuleGrabActive )
		{
			m_particuleGrabActive = true;
			// Clearing before Play removes particles left from an earlier burst.
			m_particuleGrab.Clear();
			m_particuleGrab.Play();
		}
		else if( m_particuleGrabActive && !grabPlaying ) 
		{
			m_particuleGrabActive = false;
			m_particuleGrab.Stop();
			m_particuleGrab.Clear();
		}

		// drop
		if( dropPlaying && !m_particuleDropActive )
		{
			m_particuleDropActive = true;
			m_particuleDrop.Clear();
			m_particuleDrop.Play();
		}
		else if( m_particuleDropActive && !dropPlaying ) 
		{
			m_particuleDropActive = false;
			m_particuleDrop.Stop();
			m_particuleDrop.Clear();
		}
			
		if( objectDisplayed )
		{
			// Spins 100 degrees per second about local Y; at 60 frames per second each frame turns
			// about 1.67 degrees.
			objectDisplayed.transform.localRotation *= Quaternion.Euler( 0f, 100f * Time.deltaTime, 0f);
		}
	}

	public bool captureItem( GameObject _item )
	{
		// Projectiles and toys are refused and false is returned, leaving the stand unchanged.
		if( m_active && IsNotProjectile(_item) && !AIUtils.IsToy(_item) )
		{
			validateItem( _item );
			AddItemInStanag(_item);
			AkSoundEngine.PostEvent( m_eventPut, this.gameObject );

			return true;
		}
        return false;
    }

	bool IsNotProjectile( GameObject _item )
	{
		return _item.GetComponent<BaseProjectile>() == null && _item.GetComponent<TommyGunProjectile>() == null;
	}

	public GameObject catchItem()
	{
		if( m_active )
		{
			AkSoundEngine.PostEvent( m_eventTake, this.gameObject );

			// Can return null when active but nothing is displayed; the take sound still posts.
			return m_itemdisplayed;
		}

		return null;
	}

	private void AddItemInStanag( GameObject _item )
	{
		// Kinematic is set now and set again one frame later by the coroutine.
		StartCoroutine( AddKinematicAfterChameleon( _item ) );
		Rigidbody itemRigidBody = _item.GetComponent<Rigidbody>();
		itemRigidBody.isKinematic = true;
		itemRigidBody.velocity = Constant.Vector3.zero;
		// The current item is parked hidden in the reserve unless it is the same object being
		// captured again.
		if( m_itemdisplayed && m_itemdisplayed != _item )
		{
			m_reserve.Push( m_itemdisplayed );
			showItem( m_itemdisplayed, false );
		}
		m_itemdisplayed = _item;
		m_itemdisplayed.transform.rotation = m_FXRotate.transform.rotation;
		m_displayNextItem = true;
		_item.transform.position = m_FXRotate.transform.position;

		// The hand marks the new item as selected and a StanagGrabEvent flagged true announces the
		// capture.
		GVRHalfHand.Instance.DisplaySelectObjectInStanag( m_itemdisplayed, true );
		StanagGrabEvent e = new StanagGrabEvent( this.gameObject, _item, true );
		EventManager.Instance.SendEvent( e );
	}

	private void handleRabbidCatchEvent( GameObject _objectToRelease )
	{
		releaseItem( _objectToRelease );

		// If the stand was showing nothing, the newest reserve item comes up to fill the slot.
		if( !m_displayNextItem )
		{
			PopNextItemInStanag();
		}
	}

	private IEnumerator AddKinematicAfterChameleon( GameObject _item )
	{
		// Yielding a value that is not a yield instruction waits one frame in Unity coroutines.
		yield return false;

		Rigidbody itemRigidBody = _item.GetComponent<Rigidbody>();
		itemRigidBody.isKinematic = true;

		yield return Yielders.Get( 0.1f );

		// Colliders are turned off on whatever is displayed after the 0.1 s wait, which may be a
		// later item than _item.
		if( m_itemdisplayed )
		{
			setObjectCollidersStatus( m_itemdisplayed, false );            
		}
	}

	public void releaseItem()
	{
		// Expects m_itemdisplayed to be set; it turns the colliders back on and empties the
		// display slot, leaving the reserve untouched.
		Ingredient ingredient = m_itemdisplayed.GetComponent<Ingredient>();
		if( ingredient != null )
		{
			ingredient.ReleaseIngredient();
		}

		setObjectCollidersStatus( m_itemdisplayed, true );

		if( m_active && m_itemdisplayed )
		{
			GVRHalfHand.Instance.DisplaySelectObjectInStanag( m_itemdisplayed, false );
		}

		m_itemdisplayed = null;
		m_displayNextItem = false;
	}

	public bool releaseItem( GameObject _objectToRelease )
	{
		if( m_reserve.Contains( _objectToRelease ) )
		{
			// On top of the stack, one pop removes it.
			if( m_reserve.Peek() == _objectToRelease )
			{
				m_reserve.Pop();
				Ingredient ingredient = _objectToRelease.GetComponent<Ingredient>();
				if( ingredient != null )
				{
					ingredient.ReleaseIngredient();
				}

				if( m_active && m_itemdisplayed )
				{
					GVRHalfHand.Instance.DisplaySelectObjectInStanag( m_itemdisplayed, false );
				}
			}
			else
			{
				// Pops into a temporary stack until the target is reached, then pushes the others
				// back; with reserve top-to-bottom A, B, C, releasing C leaves A, B in the same
				// order.
				Stack<GameObject> objectsTemp = new Stack<GameObject>();
				GameObject objectTemp = m_reserve.Pop();

				while( objectTemp != _objectToRelease )
				{
					objectsTemp.Push( objectTemp );
					objectTemp = m_reserve.Pop();
				}

				while( objectsTemp.Count > 0 )
				{
					m_reserve.Push( objectsTemp.Pop() );
				}

				Ingredient ingredient = _objectToRelease.GetComponent<Ingredient>();
				if( ingredient != null )
				{
					ingredient.ReleaseIngredient();
				}
			}
			setObjectCollidersStatus( _objectToRelease, true );

			return true;
		}

		// False when the object is not in the reserve; the displayed item is not handled by this
		// overload.
		return false;
	}

	public bool DisplayNextItem()
	{
		return m_displayNextItem;
	}

	public bool enterZone( GameObject _item = null )
	{
		if( !m_enabled )
		{
			return false;
		}

		bool addObject = false;

		if( !m_active )
		{
			// A new item empties the display slot, parking the current item, so the check below
			// finds nothing displayed and activation comes from _item alone.
			if( _item )
			{
				addObject = true;
				m_displayNextItem = false;

				if( m_itemdisplayed )
				{
					// mettre en attente l'element en cours
					m_reserve.Push( m_itemdisplayed );
					showItem( m_itemdisplayed, false );
				}
				m_itemdisplayed = null;
			}

			// check stanag to verify if one item is present inside
			if( m_itemdisplayed )
			{
				addObject = true;
				GVRHalfHand.Instance.DisplaySelectObjectInStanag( m_itemdisplayed, true );

				// The hand's tool is hidden unless the hand holds a chameleon.
				if (!AIUtils.IsChameleon(GVRHalfHand.Instance.m_grabbedObject))
					GVRHalfHand.Instance.ToolShow( false );
            }

			if( addObject )
			{
				m_active = true;
				AkSoundEngine.PostEvent( m_eventLoop, this.gameObject );

				m_rotate = true;
				return true;
			}

			return false;
		}
		// Already active: nothing changes and true is returned.
		return true;
	}

	public void exitZone()
	{
		if( m_active )
		{
			AkSoundEngine.PostEvent( m_eventLoopStop, this.gameObject );
			m_rotate = false;
			m_active = false;

			// Leaving with nothing displayed brings the newest reserve item back into view.
			if( !m_displayNextItem )
			{
				PopNextItemInStanag();
			}

			if( m_itemdisplayed )
			{
				GVRHalfHand.Instance.DisplaySelectObjectInStanag( m_itemdisplayed, false );
			}

			GVRHalfHand.Instance.ToolShow( true );
		}
	}

	private void showItem( GameObject _item, bool _show )
	{
		_item.SetActive( _show );
		// Items are moved to the FX point whether shown or hidden.
		_item.transform.position = m_FXRotate.transform.position;
	}

	private void OnGrabEventBroadcast( GameplayEvent _event )
	{
		GrabEvent e = ( GrabEvent )_event;
		if( e.m_take )
		{
			if( e.m_grabbedObj == m_itemdisplayed )
			{
				releaseItem();
			}                
		}        
	}

	private void PopNextItemInStanag()
	{
		if( m_reserve.Count > 0 )
		{
			m_displayNextItem = true;
			m_itemdisplayed = m_reserve.Pop();

			m_itemdisplayed.transform.rotation = m_FXRotate.transform.rotation;
			showItem( m_itemdisplayed, true );
		}
	}

	/// <summary>
	/// Validates item if it is an ingredient.
	/// </summary>
	/// <param name="_item">item to validate.</param>
	private void validateItem( GameObject _item )
	{
		MallMiniGame.Ingredient ing = _item.GetComponent<MallMiniGame.Ingredient>();
		if( ing != null )
		{
			ing.CollectIngredient( this );
		}
	}

	public bool IsIn( GameObject _go )
	{
		if( m_itemdisplayed == _go )
		{
			return true;
		}


		return m_reserve.Contains( _go );
	}

	public void EnableStanag( bool _set )
	{
		m_enabled = _set;

		if( !m_renderer )
		{
			m_renderer = GetComponent<MeshRenderer>();
			m_defaultMaterial = m_renderer.materials[ 1 ];
		}
		
		// Renderer.materials returns a copy, so the edited array must be assigned back for slot 1
		// to change.
		var newMat = _set ? m_defaultMaterial : m_offlineMaterial;
		var rends = m_renderer.materials;
		rends[ 1 ] = newMat;
		m_renderer.materials = rends;
	}

	private void setObjectCollidersStatus( GameObject _obj, bool _status )
	{
		MallMiniGame.Ingredient ingredient;
		// Ingredients toggle their own colliders; any other object has every child collider
		// switched.
		if( _obj.HasComponent<Ingredient>( out ingredient ) )
		{
			ingredient.SetCollidersStatus( _status );
		}
		else
		{
			Collider[] ingredientColliders = _obj.GetComponentsInChildren<Collider>();
			for( int i = 0, imax = ingredientColliders.Length; i < imax; ++i )
			{
				ingredientColliders[ i ].enabled = _status;
			}
		}
	}

	#endregion Methods
}
