/*
 * Animates the tutorial drone: it flies in front of the player when a general speech starts and
 * leaves 1.2 s after it stops, unless talking resumed or a yes answer is playing. TutorialManager
 * and YesNoRecognizer events reach it through subscriptions made in Start and on later re-enables.
 * A hit flashes a red additive clip for one second, and a recognised yes fades a material colour
 * toward green; both use m_coroutine, so starting one stops the other.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FlyingSpeaker : MonoBehaviour
{
	public AnimationClip	m_animEnter = null;
	public AnimationClip	m_animExit = null;
	public AnimationClip	m_animTalk = null;
	public AnimationClip 	m_animYes = null;
	public AnimationClip 	m_animHidden = null;
	public AnimationClip	m_animIdle = null;
	public AnimationClip	m_addAnimRed = null;

	public Renderer			m_renderer;
	public AnimationCurve	m_colorAnim;
	public GameplayEventSystem m_hitReceiver;
	public GameObject		m_flyingDrone;

	int						m_shaderID;
	[SerializeField, HideInInspector] 
	private Animation 		m_animation;
	private Coroutine		m_coroutineYesNo;
	private bool			m_inFrontOfPlayer;
	private bool			m_talking;
	private AnimationClip	m_currentAdditive;
	private AnimationState	m_additiveAnim;
	private Coroutine		m_coroutine;
	/// <summary>
	/// False until Start, so the first OnEnable, which runs before Start, skips subscribing; Start
	/// then subscribes by calling OnEnable itself.
	/// </summary>
	private bool			mb_started;
	
	private Color			m_normalColor = new Color(0.25098039f, 0.87843137f, 0.81568627f);
	private Color			m_greenColor = new Color(0.10196078f, 0.66274510f, 0.25098039f);

	void Start()
	{
		mb_started = true;
		OnEnable();
		m_hitReceiver.RegisterListener<HitEvent>(OnHit);
		m_shaderID = Shader.PropertyToID("_MainColor");
	}

	// listens again when enabled again (OnDisable stops listening)
	void OnEnable()
	{
		if (!mb_started)
			return;

		TutorialManager.Instance.OnGeneralSpeechStart += OnSpeakStart;
		TutorialManager.Instance.OnGeneralSpeechStop  += OnSpeakStop;
		TutorialManager.Instance.OnYesNoAsked         += WaitingYesNo;
		YesNoRecognizer.Instance.OnYes				  += OnYes;
	}

	void OnHit(GameplayEvent _event)
	{
		PlayAdditiveAnimCor(m_addAnimRed);
        AkSoundEngine.PostEvent("Play_UI_Drone_RedLight", gameObject);
	} 

	void OnYes()
	{
		if(YesNoRecognizer.Instance.mb_tutoWaitAnswer)
		{
			if (m_coroutine != null)
				StopCoroutine(m_coroutine);
			if (m_additiveAnim != null)
				m_additiveAnim.enabled = false;	// the red hit's coroutine, stopped, no longer turns it off

			m_coroutine = StartCoroutine(PlayGreenCor(m_colorAnim.length));
			AkSoundEngine.PostEvent("Play_UI_Drone_GreenLight", gameObject);
		}
	}	

	void PlayAdditiveAnimCor(AnimationClip _anim)
	{
		//Play animation
		if (m_currentAdditive != _anim)
		{
			m_currentAdditive = _anim;
			m_additiveAnim = m_animation[_anim.name];
			m_additiveAnim.layer = 10; //Set in a high layer
			m_additiveAnim.blendMode = AnimationBlendMode.Blend;
			m_additiveAnim.wrapMode = WrapMode.Loop;
			m_additiveAnim.enabled = true;
			m_additiveAnim.weight = 1;
		}

		if (m_coroutine != null)
			StopCoroutine(m_coroutine);

		// Restarts the one-second scrub even when the same clip is already playing.
		m_coroutine = StartCoroutine(PlayAdditiveAnimCor(1f));
	}

	IEnumerator PlayGreenCor(float duration)
	{
		float timer = 0;

		while (timer < duration)
		{
			// The array is written back to the renderer after changing it; slot 1 takes the colour
			// from the curve at the elapsed time.
			Material[] materials = m_renderer.materials;
			materials[1].SetColor(m_shaderID, Color.Lerp(m_normalColor, m_greenColor, m_colorAnim.Evaluate(timer)));
			m_renderer.materials = materials;

			yield return null;
			timer += Time.deltaTime;
		}
		
		m_coroutine = null;
	}

	IEnumerator PlayAdditiveAnimCor(float duration)
	{
		m_additiveAnim.enabled = true;

		float timer = 0;

		while (timer < duration)
		{
			// Scrubs the clip by hand from 0 to 1 over the duration, then disables it.
			m_additiveAnim.normalizedTime = timer / duration;
			yield return null;
			timer += Time.deltaTime;
		}

		m_additiveAnim.enabled = false;
		m_coroutine = null;
	}

	void OnDisable()
	{
		TutorialManager.Instance.OnGeneralSpeechStart -= OnSpeakStart;
		TutorialManager.Instance.OnGeneralSpeechStop  -= OnSpeakStop;
		TutorialManager.Instance.OnYesNoAsked         -= WaitingYesNo;
		YesNoRecognizer.Instance.OnYes				  -= OnYes;
	}

	void OnSpeakStart()
	{
		TutorialManager.Instance.setGeneralSource(m_flyingDrone);
		StartCoroutine(GoInFrontOfPlayer());
	}

    void OnSpeakStop()
	{
		StartCoroutine(GoBackOfPlayer());
	}

	IEnumerator GoInFrontOfPlayer(AnimationClip _animqueued = null)
	{
		//Stop Go Back
		m_talking = true;

		// When already in front it only cross-fades to the talk clip; otherwise it plays the enter
		// clip and queues the given clip, or talk.
		if (!m_inFrontOfPlayer)
		{
			m_animation.clip = m_animEnter;
			m_animation.Play();
			if(_animqueued != null)
				m_animation.PlayQueued(_animqueued.name);
			else
				m_animation.PlayQueued(m_animTalk.name);

			AkSoundEngine.PostEvent("Play_UI_Drone_Appear", gameObject);
			m_inFrontOfPlayer = true;
		}
		else
		{
			m_animation.CrossFade(m_animTalk.name, 0.05f);
		}

		yield return false;
	}

	IEnumerator GoBackOfPlayer()
	{
		m_talking = false;

		// During the wait, a new speech or yes/no prompt sets m_talking and a yes answer sets
		// m_coroutineYesNo, either of which cancels the exit.
		yield return Yielders.Get(1.2f);
		if (m_coroutineYesNo == null && !m_talking)
		{
			AkSoundEngine.PostEvent("Play_UI_Drone_Disappear", gameObject);

			m_animation.clip = m_animExit;
			m_animation.Play();

			m_animation.PlayQueued(m_animHidden.name);
			m_inFrontOfPlayer = false;
		}

		yield return false;
	}

	public void WaitingYesNo(bool active, bool yes)
	{
		// Active keeps the drone out and starts the yes animation at most once; inactive stops it,
		// returns to the talk clip and sends the drone back.
		if (active)
		{
			m_talking = true;
			if (yes && m_coroutineYesNo == null)
				m_coroutineYesNo = StartCoroutine(SayYesToThePlayer());
		}
		else
		{
			m_talking = false;
			if (m_coroutineYesNo != null)
				StopCoroutine(m_coroutineYesNo);
			
			m_coroutineYesNo = null;
			m_animation.clip = m_animTalk;
			m_animation.Play();
			StartCoroutine(GoBackOfPlayer());
		}
	}

	IEnumerator SayYesToThePlayer()
	{
		// Flies in first and waits until the enter clip has finished before cross-fading to yes,
		// then idle.
		if (!m_inFrontOfPlayer)
		{
			yield return StartCoroutine(GoInFrontOfPlayer());
			while(m_animation.IsPlaying(m_animEnter.name))
				yield return null;
		}

		m_animation.CrossFade(m_animYes.name, 0.05f);
		m_animation.CrossFadeQueued(m_animIdle.name, 0.05f);

		// Cleared so that a pending GoBackOfPlayer can hide the drone.
		m_coroutineYesNo = null;
	}
}
