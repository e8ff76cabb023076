using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using VRStandardAssets.Utils;



/// <summary>
/// Detects a hand wave from the held transform. The hand must point up, then rotate more than
/// m_waveMinAngleDelta degrees, and each later swing must reverse the previous one. This has to
/// happen m_minWaveNb times within m_maxGestureDuration seconds.
/// </summary>
public class HandWaveRecognizer : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake, so the last instance to wake replaces any earlier one.
	/// </summary>
	public static HandWaveRecognizer Instance;

    public event System.Action<NPC_Controller> OnCoucou;

    public int m_minWaveNb = 2;
	public float m_waveMinAngleDelta = 20;
	public float m_maxWaveDuration = 1f;
	public float m_maxGestureDuration = 2.5f;

	public float m_targetDotWeight = 2f;
	public float m_targetDistanceWeight = 1f;

	/// <summary>
	/// These are compared with dot products of unit vectors, so they act as cosine thresholds: a
	/// higher value means a narrower cone.
	/// </summary>
	private float m_upDeltaToRecognize = 0.64278764f;
	private float m_towardsDeltaToSendGesture = 0.70710677f;
	/// <summary>
	/// Negative: a swing only counts when its direction is against the previous swing, that is,
	/// when the dot product is below this value.
	/// </summary>
	private float m_inBetweenWaveDelta = -0.34202015f;

	private Transform m_remote;

	private int m_curWaveNb = 0;
	private Vector3 m_curWaveStartPos = Constant.Vector3.zero;
	private Quaternion m_curWaveStartOrientation = Constant.Quaternion.identity;
	private float m_curWaveTimeOut;
	private float m_curGestureTimeout;
	private bool m_recordWave = false;
	private Vector3 m_previousWaveDir = Constant.Vector3.zero;

	private void Awake()
	{
		Instance = this;
	}

	void Start()
	{
		m_remote = GVRHalfHand.Instance.transform;

		// OnDestroy unsubscribes based on the same flag, so it must not change between Start and
		// OnDestroy.
		if (GVRHalfHand.Instance.m_emulatorActive)
        {
			VRInput.Instance.OnTouch += OnClic;
		}
        else
        {
			VRInput.Instance.OnDown += OnClic;
		}
		
		EventManager.Instance.RegisterListener<GrabEvent>(OnGrab);
		// Created once and reused for every wave that is sent.
		m_coucouEvent = new CoucouEvent(gameObject);
	}

	private void OnDestroy()
	{
		if (GVRHalfHand.Instance.m_emulatorActive)
		{
			VRInput.Instance.OnTouch -= OnClic;
		}
		else
		{
			VRInput.Instance.OnDown -= OnClic;
		}
	}



	private CoucouEvent m_coucouEvent;
	float coucouSoundCooldown= 0;

	void Update()
	{
		//on quitte si aucun outils en main
		if (!GVRHalfHand.Instance)
			return;

		//on quitte si le level manager n'existe pas
		if (!SceneController.Instance)
			return;
			
		//on quitte si l'outils est pas la telecommande
        if (!(AIUtils.IsTool(GVRHalfHand.Instance.m_grabbedObject) || AIUtils.IsRemote(GVRHalfHand.Instance.m_grabbedObject)))
            return;

        if(!m_remote)
			m_remote = GVRHalfHand.Instance.transform;

		// Counts down and may go slightly below zero. TrySendWave plays the sound only at zero or
		// below, then sets it to 1, so the sound repeats at most once per second.
		if(coucouSoundCooldown > 0)
		{
			coucouSoundCooldown-= Time.deltaTime;
		}

		//en fonction de l'orientation de la main on gere les cycles d'algo

		float handUpDot = Vector3.Dot(m_remote.forward, Constant.Vector3.up);
		//debut d'enregistrement du geste
		if (!m_recordWave && handUpDot > m_upDeltaToRecognize)
		{
			m_curWaveStartOrientation = m_remote.rotation;
			m_curWaveTimeOut = m_maxWaveDuration;
			m_recordWave = true;
			m_curWaveStartPos = m_remote.position;

			// The gesture timeout starts only on the first wave; later waves do not extend it.
			if (m_curWaveNb == 0)
				m_curGestureTimeout = m_maxGestureDuration;
		}

		//enregistrement du geste
		UpdateRecordWave();

		//on envoi le geste ou on le reset
		TrySendWave();

		//check du timeout du geste
		if (m_curGestureTimeout > 0)
		{
			m_curGestureTimeout -= Time.deltaTime;
			if (m_curGestureTimeout <= 0)
			{
				ResetGesture();
			}
		}

	}

	private void UpdateRecordWave()
	{
		if (!m_recordWave)
			return;

		// A single wave that takes too long resets the whole gesture, not just that wave.
		m_curWaveTimeOut -= Time.deltaTime;
		if (m_curWaveTimeOut <= 0)
		{
			ResetGesture();
			return;
		}

		//Check si la vague va pas dans le sens opposé de la vague précédente
		if (m_previousWaveDir != Constant.Vector3.zero)
		{
			// The first wave skips this check because the previous direction is still zero. After
			// that, rotation only counts once the hand moves back against the last swing.
			if (Vector3.Dot(m_previousWaveDir.normalized, (m_remote.position - m_curWaveStartPos).normalized) > m_inBetweenWaveDelta)
				return;
		}

		Quaternion boundStartOrientation = m_remote.rotation;

		//on check si la nouvelle orientation est suffisante
		if (Quaternion.Angle(boundStartOrientation, m_curWaveStartOrientation) > m_waveMinAngleDelta)
		{
			m_curWaveNb++;
			m_recordWave = false;
			m_curWaveTimeOut = 0;
			// Stores the swing's position delta; its direction is used to require a reversal on
			// the next wave.
			m_previousWaveDir = m_remote.position - m_curWaveStartPos;
		}
	}

	private void TrySendWave()
	{
		//si le nb de vagues est suffisant
		if (m_curWaveNb < m_minWaveNb)
			return;

		if (coucouSoundCooldown <= 0)
        {
            AkSoundEngine.PostEvent("Play_Sfx_Remote_Hello_Validate", GVRHalfHand.Instance.gameObject);
            coucouSoundCooldown = 1f;
        }


        //a-t-il une cible disponible ?
        NPC_Controller targetWorker = null;
		float curTargetScore = -1;
		List<NPC_Controller> m_RabbidsList = SceneController.Instance.m_RabbidsList;
		for (int i = 0; i < m_RabbidsList.Count; i++)
		{
			NPC_Controller worker = m_RabbidsList[i];
			if (worker.m_occlusion > 0)
			{
				continue;
			}
			Vector3 targetDelta = worker.transform.position - Camera.main.transform.position;
			// With the default weights, an NPC 4 units away with dot 0.9 scores max(0.25, 1)*1 +
			// 0.9*2 = 2.8. Distance only raises the score when the NPC is closer than 1 unit.
			float dot = Vector3.Dot(Camera.main.transform.forward, targetDelta.normalized);

			//incremente le score si assez proche de l'axe visee
			if (dot > m_towardsDeltaToSendGesture)
			{
				//incremente le score si la cible est assez proche et assez visee
				float score = Mathf.Max(1f / targetDelta.magnitude, 1f) * m_targetDistanceWeight + dot * m_targetDotWeight;

				//on check si le score est le plus elevé
				bool shouldUpdateScore = false;
				if (targetWorker == null)
				{
					shouldUpdateScore = true;
				}
				else
				{
					if (score > curTargetScore)
					{
						shouldUpdateScore = true;
					}
				}

				if (shouldUpdateScore)
				{
					curTargetScore = score;
					targetWorker = worker;
				}
			}
		}
		// Uses Unity's object truth test, so a destroyed NPC counts as no target.
		if (targetWorker)
		{
            //send event
            if (!targetWorker.m_blackboard.GetValue<bool>("Connected"))
            {
                targetWorker.SendEvent(m_coucouEvent);//envoi evenement si lapin non connecte
            }
            else
            {
                targetWorker.StopMoving();

                targetWorker.PlayCoucou();

                targetWorker.BringObjectToPlayer();
            }
        }

        // Fires even when no target was found, passing null.
        if (OnCoucou != null)
        {
            OnCoucou(targetWorker);
        }
            
        // Every send resets the gesture, so the next greeting needs a full new set of waves.
        ResetGesture();
	}

	private void ResetGesture()
	{
		m_curWaveNb = 0;
		m_curWaveTimeOut = 0;
		m_curWaveStartOrientation = Constant.Quaternion.identity;
		m_recordWave = false;
		m_previousWaveDir = Constant.Vector3.zero;
	}

	void OnGrab(GameplayEvent _event)
	{
		// Grabbing with this hand cancels a wave in progress.
		if(_event.m_sender == GVRHalfHand.Instance.gameObject)
			ResetGesture();
	}

	void OnClic()
	{
		ResetGesture();
	}

}
