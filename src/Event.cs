/*
 * Payload classes for the gameplay event system. Every event derives from GameplayEvent, which
 * carries an optional sender and a received flag, and adds its own fields. Handlers, such as the
 * ones AIUtils registers with EventManager, take the base type and cast it to the concrete class.
 * Many constructors pass null as the sender.
 */
using UnityEngine;
using System.Collections.Generic;



public class GameplayEvent
{
    public GameplayEvent()
    {
    }
    public GameplayEvent(GameObject _sender)
    {
        m_sender = _sender;
    }
    public GameObject m_sender;
    /// <summary>
    /// Every constructor here leaves it false.
    /// </summary>
    public bool mb_received;
}

public class GiveEvent : GameplayEvent
{
    /// <summary>
    /// mb_grabbed and mb_timeOut start false, and m_grabber starts null until set elsewhere.
    /// </summary>
    public GiveEvent( GameObject _sender, GameObject _giveObject )
        : base(_sender)
    {
        m_giveObject = _giveObject;
        mb_grabbed = false;
        mb_timeOut = false;
    }

    public GameObject m_giveObject;
    public GameObject m_grabber;
    public bool mb_grabbed;
    public bool mb_timeOut;
}

public class AnimEvent : GameplayEvent
{
    /// <summary>
    /// Leaves both hashes at 0 and the sender null through the parameterless base constructor.
    /// </summary>
    public AnimEvent()
    {
    }
    public AnimEvent( int _eventHash, int _animHash ) : base(null) 
    {
        m_eventHash = _eventHash;
        m_animHash = _animHash;
    }
    public AnimEvent( GameObject _go, int _eventHash, int _animHash) : base(_go) 
    {
        m_eventHash = _eventHash;
        m_animHash = _animHash;
    }
    public int m_animHash;
    public int m_eventHash;

}


//
//Manage instanciation and destruction of FX
//
public class FXEvent : GameplayEvent
{

    /// <summary>
    /// Each argument is copied straight into its field; the sender is assigned both by the base
    /// constructor and here.
    /// </summary>
    public FXEvent( GameObject _go, GameObject _fx, bool _disable, bool _instantDisable, bool _parented, int _posIndex)
        : base(_go)
    {
        m_sender = _go;
        m_disable = _disable;
        m_intantDisable = _instantDisable;
        m_parented = _parented;
        m_fx = _fx;
        m_posIndex = _posIndex;
    }
    public GameObject m_fx;
    public bool m_disable;
    public bool m_intantDisable;
    public bool m_parented;
    public int m_posIndex;
}

public class WwiseEvent : GameplayEvent
{
    public WwiseEvent( GameObject _go, uint _eventID, uint _eventOverrideID, SoundPosition _posIndex)
        : base(_go)
    {
        m_sender = _go;
        m_eventID = _eventID;
        m_eventOverrideID = _eventOverrideID;
        m_posIndex = _posIndex;
    }

    public uint m_eventID;
    public uint m_eventOverrideID;
    public SoundPosition m_posIndex;

    public enum SoundPosition
    {
        Root = 0,
        Head = 1
    }
}


public class SoundEvent : GameplayEvent
{
    /// <summary>
    /// Leaves the position at the infinite sentinel and the radius at 0, so the event carries no
    /// location.
    /// </summary>
    public SoundEvent():base(null)
    {

    }

    public SoundEvent( Vector3 _position, float _radius ): base(null)
    {
        m_radius = _radius;
        m_position = _position;
    }

    public Vector3 m_position = Constant.Vector3.invalid;
    public float m_radius = 0;
}

public class OrganicSoundEvent : SoundEvent
{
    /// <summary>
    /// Chains to the parameterless SoundEvent constructor, so the sender is null, the position
    /// invalid and the radius 0.
    /// </summary>
    public OrganicSoundEvent( InstrumentItem.InstrumentId _instrumentId)
    {
        m_instrumentId = _instrumentId;
    }

    public InstrumentItem.InstrumentId m_instrumentId;
}

public class OrganicTHrownItemPlayNote : GameplayEvent
{
    public OrganicTHrownItemPlayNote(InstrumentItem.InstrumentId _instrumentId)
        : base(null)
    {
        m_instrumentId = _instrumentId;
    }

    public InstrumentItem.InstrumentId m_instrumentId;
}


public class ToggleEvent : GameplayEvent
{
    public ToggleEvent():base(null)
    {
    }
    public ToggleEvent(GameObject _sender)
        : base(_sender)
    {
    }
}

public class HitEvent : GameplayEvent
{
    public enum HitType
    {
        DefaultProjectile = 0,
        FlameThrower = 1,
        Plunger = 2,
        Chameleon = 3,
        Burst = 4,
        SodaWatermelon = 5,
    }

    /// <summary>
    /// The position and velocity stay zero here, while the other two constructors leave
    /// m_hitByProjectile false.
    /// </summary>
    public HitEvent(HitType _hitType, bool _hitByProjectile = false)
        : base(null)
    {
        m_hitType = _hitType;
        m_hitByProjectile = _hitByProjectile;
    }

    public HitEvent(Vector3 _hitPosition, Vector3 _hitVelocity) : base(null)
    {
        m_hitPosition = _hitPosition;
        m_hitVelocity = _hitVelocity;
        m_hitType = HitType.DefaultProjectile;
    }

    public HitEvent(Vector3 _hitPosition, Vector3 _hitVelocity, HitType _type)
        : base(null)
    {
        m_hitPosition = _hitPosition;
        m_hitVelocity = _hitVelocity;
        m_hitType = _type;
    }

    /// <summary>
    /// The private setters mean only the constructors of this class set these values.
    /// </summary>
    public HitType m_hitType { get; private set; }

    public bool m_hitByProjectile { get; private set; }
    public Vector3 m_hitPosition;
    public Vector3 m_hitVelocity;

    public GameObject m_hitObject;
}
public class CornHitEvent : HitEvent
{
    /// <summary>
    /// Always marks the hit as made by a projectile.
    /// </summary>
    public CornHitEvent(HitType _hitType, float _hitTime) : base(_hitType, true)
    {
        m_hitTime = _hitTime;
    }

    public float m_hitTime { get; private set; }
}

public class GrabEvent : GameplayEvent
{
    public GrabEvent(GameObject _sender, GameObject _grabbedObj, bool _take)
        : base(_sender)
    {
        m_grabbedObj = _grabbedObj;
        m_take = _take;
    }

    public GameObject m_grabbedObj;
    public bool m_take;
}

public class StanagGrabEvent : GrabEvent
{
    public StanagGrabEvent(GameObject _sender, GameObject _grabbedObj, bool _take)
        : base(_sender, _grabbedObj, _take)
    { }

}

public class ShowEvent : GameplayEvent
{
    public ShowEvent(bool _show) : base(null)
    {
        m_show = _show;
    }

    public bool m_show;
}


public class RespawnEvent : GameplayEvent
{
    public RespawnEvent():base(null)
    {
    }
}

public class OrganicRespawnEvent : RespawnEvent
{
    /// <summary>
    /// Chains to RespawnEvent(), so the sender is null.
    /// </summary>
    public OrganicRespawnEvent( InstrumentItem.InstrumentId _instrumentId)
    {
        m_instrumentId = _instrumentId;
    }
    public InstrumentItem.InstrumentId m_instrumentId;
}

public class GiantEvent : GameplayEvent
{
    
    public enum shrinkSize
    {
        normal,
        giant,
        small,
        /// <summary>
        /// none and normal share the value 0, so comparisons treat them as one value and a switch
        /// cannot list both.
        /// </summary>
        none = normal       // the name GVRHalfHand gives the normal size
    }

    public GiantEvent(shrinkSize _giant)
        : base(null)
    {
        m_giantSize = _giant;
    }

    public shrinkSize m_giantSize;
}

/// <summary>
/// AIUtils.OnVideoStarted handles this event and posts the pending Wwise audio.
/// </summary>
public class VideoStartedEvent : GameplayEvent
{
    public VideoStartedEvent():base(null)
    {

    }
}

/// <summary>
/// AIUtils.OnVideoFinished handles this event and sets the finished flag that PlayVideo waits on.
/// </summary>
public class VideoFinishedEvent : GameplayEvent
{
    public VideoFinishedEvent():base(null)
    {

    }
}
public class OnCollisionEvent : GameplayEvent
{
    public OnCollisionEvent( Collision _collision) : base(null)
    {
        m_collision = _collision;
    }

    public UnityEngine.Collision m_collision;
}

public class OnSpawnEvent : GameplayEvent
{
    public OnSpawnEvent( GameObject _sender ) : base(_sender)
    {

    }

}

public class GiftEvent : GameplayEvent
{
    public GiftEvent( GameObject _sender ) : base(_sender)
    {

    }

}




public class AnimControllerOverrideEvent : GameplayEvent
{
    public AnimControllerOverrideEvent( GameObject _sender, RuntimeAnimatorController _newController ) : base(_sender)  
    {
        m_newController = _newController;
    }
   	//we save the result as a global variable so that the value is available even for characters that are not on screen..
	public static Dictionary<GameObject,int> s_animControllerSwapped = new Dictionary<GameObject, int>();

    public RuntimeAnimatorController m_newController;
}

public class CoucouEvent : GameplayEvent
{
    public CoucouEvent(GameObject _sender) : base(_sender)
        {

        }
}

public class FleeEvent : GameplayEvent
{
    /// <summary>
    /// Uses the parameterless base constructor and then sets the sender, which has the same effect
    /// as base(_sender).
    /// </summary>
    public FleeEvent(GameObject _sender) 
    {
        m_sender = _sender;
    }
}
