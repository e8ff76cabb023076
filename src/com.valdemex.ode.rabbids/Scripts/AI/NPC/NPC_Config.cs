using UnityEngine;
using System;

[CreateAssetMenu(fileName = "NPC_Config", menuName = "Utils/NPC_Config")]
public class NPC_Config : ScriptableObject
{
    /// <summary>
    /// NonSerialized fields are never loaded from the asset. They always start at their
    /// initializer, so this one starts at 0 until code sets it.
    /// </summary>
    [System.NonSerialized]
    public float m_maxSteeringAngle;   //max steering angle (virage sur l'axe y) in degree |      // not more than 2 frames to evaluate
    public float m_lookAtConnectionLimit;   // look at time when time connected
    public float m_maxSpeed;            // valeur max armée par le personnage.
    public float m_jumpHeight = 2;        // hauteur respectee par le saut en unitees de mesure.
    public float m_jumpDuration = 0.5f;            // in seconds
    public float m_dropHeight = 2;        // hauteur respectee par le saut en unitees de mesure.
    public float m_dropDuration = 0.5f;            // in seconds
    /// <summary>
    /// 2 * PI radians per second is one full turn, or 360 degrees, per second.
    /// </summary>
    [NonSerialized]
    public float m_angularSpeed = 2 * Mathf.PI;         //angular velocity. (if max steering angle is reached on first frame, it's 180°)
    [NonSerialized]
    public float m_minAngleToTriggerTurn = 0.5f;        // in degree (valide sous ce seuil d'angle)
    [NonSerialized]
    public float m_idleTimeToTriggerStartRun = 1;        // in seconds (valide quand idle depuis ... seconds)
    public float m_rotateToTargetMaxETA = 0.5f;

    public bool m_reconnectAfterGive = true;
    public float m_unreachableDestTimeOut = 3f;

    public float m_maxGrabDist = 0.8f;
    public float m_askGivePercent = 0.3f;
    public float m_giveTimeOut = 4;
    public float m_askGiveTimeOut = 6;
    public float m_dropObjForce = 1.5f;

    public float m_camMaxDistRespawn = 30f;
    public float m_absRespawnPosition = -5f;

    /// <summary>
    /// These values come only from the initializers here. Asset data cannot change them, so tuning
    /// means editing code or setting them at runtime.
    /// </summary>
    [NonSerialized]
    public float m_stopVelocityMin = 1f;
    [NonSerialized]
    public float m_stuckTimeMax = 0.5f;
    [NonSerialized]
    public float m_navigationStuckTimeMax = 3f;

    [NonSerialized]
    public float m_hitImpulseToFlee = 3f;
}
