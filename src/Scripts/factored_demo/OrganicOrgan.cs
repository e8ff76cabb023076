/*
 * Runs the organ note game. Keyboard instruments appear one by one, then each note of a sheet
 * chosen by the saved variant is shown as a card, and the player must sound that instrument.
 * OnSoundPlayed judges each OrganicSoundEvent against the shown note and updates score and
 * callbacks. After a right note, AskNewInstrument shows the next card; a release, a thrown
 * instrument replaying the note, or 0.75 s of silence in Update triggers it. A trigger zone keeps
 * sending respawn events to a toy while it stays inside.
 */
using PalmInspirerTool;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OrganicOrgan : MonoBehaviour
{
	private delegate void InstanciateThisInstrument(InstrumentItem instrument, InstrumentItem.InstrumentId item);

	public Action OnGoodSoundPlayed;

	public Action OnWrongSoundPlayed;

	public Action OnLastNote;

	public Action OnHymnEnd;

	public float m_reminderDelay = 9f;

	public InstrumentItem[] m_arrayOfInstruments;

	public InstrumentItem.InstrumentId[] m_arrayOfKeyboard;

	public uint[] m_musiqueKeyboard;

	public uint[] m_musiqueKeyboardVar1;

	public uint[] m_musiqueKeyboardVar2;

	public ItemMusic[] m_InstrumentOnTheKeyboard;

	[SerializeField]
	private InstrumentItem.InstrumentId[] m_musiqueSheet;

	[SerializeField]
	private float m_organHeight = 0.37f;

	[SerializeField]
	private UI_ScorePoints m_scorePoints;

	public Dictionary<InstrumentItem.InstrumentId, GameObject> m_MapOfInstruments;

	public POI_IntroStadiumPlayer m_playerIntroPOI;

	public Transform m_CardTransform;

	public GameObject m_CardGood;

	public bool m_goodNoteAlreadyPlayed;

	public bool allInstrumentsAreSpawned;

	private float m_failSafeNextNoteDelay = 0.75f;

	private uint m_lastFailIndex = uint.MaxValue;

	[SerializeField]
	[HideInInspector]
	private uint m_wwiseScreenGlitchID;

	[SerializeField]
	[HideInInspector]
	private uint m_wwiseIdDisplayCard;

	private bool m_waitingNote;

	private uint m_currentNote;

	private GameObject m_currentCard;

	private GameObject m_toyInRespawnZone;

	private float m_timeSinceLastNote;

	public static float s_organHeight;

	private void Start()
	{
		EventManager.Instance.RegisterListener(typeof(OrganicSoundEvent), OnSoundPlayed);
		EventManager.Instance.RegisterListener(typeof(GrabEvent), OnGrabEvent);
		EventManager.Instance.RegisterListener(typeof(OrganicTHrownItemPlayNote), OnInstrumentThrownPlayGoodNote);
		s_organHeight = m_organHeight;
		InstanciateAllInstrumentCard();
		StartCoroutine(ActivateAll());
		uint count = (uint)m_musiqueKeyboard.Length;
		// Each score array holds 1-based positions into m_arrayOfKeyboard: entries {3, 1} give
		// m_arrayOfKeyboard[2] then m_arrayOfKeyboard[0]. Any other saved value keeps the
		// serialized sheet.
		switch (SaveData.MusiqueSheetGet())
		{
		case 0:
			count = (uint)m_musiqueKeyboard.Length;
			m_musiqueSheet = new InstrumentItem.InstrumentId[count];
			for (uint i = 0u; i < count; i++)
			{
				m_musiqueSheet[i] = m_arrayOfKeyboard[m_musiqueKeyboard[i] - 1];
			}
			break;
		case 1:
			count = (uint)m_musiqueKeyboardVar1.Length;
			m_musiqueSheet = new InstrumentItem.InstrumentId[count];
			for (uint i = 0u; i < count; i++)
			{
				m_musiqueSheet[i] = m_arrayOfKeyboard[m_musiqueKeyboardVar1[i] - 1];
			}
			break;
		case 2:
			count = (uint)m_musiqueKeyboardVar2.Length;
			m_musiqueSheet = new InstrumentItem.InstrumentId[count];
			for (uint i = 0u; i < count; i++)
			{
				m_musiqueSheet[i] = m_arrayOfKeyboard[m_musiqueKeyboardVar2[i] - 1];
			}
			break;
		}
		if (m_scorePoints != null)
		{
			m_scorePoints.SetScoreMax(m_musiqueSheet.Length, true);
		}
	}

	private IEnumerator FirstNoteReminder()
	{
		while (true)
		{
			yield return Yielders.Get(m_reminderDelay);
			// m_currentNote is 1 while the first card waits, so the tutorial repeats every
			// m_reminderDelay seconds until play advances; any other value, including 0 before
			// play starts, ends the reminder.
			if (m_currentNote == 1)
			{
				StartCoroutine(AIUtils.PlayTutorial(tutorialID.Tuto_Stadium_GEN_215, 0f));
				continue;
			}
			break;
		}
	}

	private void InstanciateAllInstrumentCard()
	{
		m_MapOfInstruments = new Dictionary<InstrumentItem.InstrumentId, GameObject>();
		foreach (InstrumentItem instrumentItem in m_arrayOfInstruments)
		{
			// One hidden card instance per asset, keyed by id; a repeated id overwrites the
			// earlier entry.
			m_MapOfInstruments[instrumentItem.m_InstrumentId] = UnityEngine.Object.Instantiate(instrumentItem.m_InstrumentCard);
			m_MapOfInstruments[instrumentItem.m_InstrumentId].SetActive(false);
		}
	}

	private void Update()
	{
		if (allInstrumentsAreSpawned)
		{
			// Counts only after ActivateAll finishes; every sound resets it in OnSoundPlayed.
			m_timeSinceLastNote += Time.deltaTime;
		}
		if (m_goodNoteAlreadyPlayed && m_timeSinceLastNote >= m_failSafeNextNoteDelay)
		{
			StartCoroutine(AskNewInstrument(0.5f));
		}
	}

	private IEnumerator AskNewInstrument(float delay)
	{
		// Cleared before the delay, so Update and the grab and throw handlers cannot start a
		// second request for the same note.
		m_goodNoteAlreadyPlayed = false;
		yield return Yielders.Get(delay);
		if (m_CardGood)
		{
			m_CardGood.SetActive(false);
		}
		DisplayNote(m_musiqueSheet[m_currentNote]);
		// Incremented after display, so the awaited note is m_musiqueSheet[m_currentNote - 1].
		m_currentNote++;
		if (m_scorePoints != null)
		{
			m_scorePoints.ReadyNext();
		}
	}

	private bool EndScore()
	{
		// True once the note just matched was the last on the sheet.
		if (m_currentNote >= m_musiqueSheet.Length)
		{
			return true;
		}
		return false;
	}

	private void FinishGame()
	{
		if (OnHymnEnd != null)
		{
			OnHymnEnd();
		}
		if (m_currentCard)
		{
			m_currentCard.SetActive(false);
		}
		m_waitingNote = false;
		// NotAnInstrument goes to respawn listeners when the game ends.
		OrganicRespawnEvent evt = new OrganicRespawnEvent(InstrumentItem.InstrumentId.NotAnInstrument);
		EventManager.Instance.SendEvent(evt);
		if (m_scorePoints != null)
		{
			m_scorePoints.ShowScoreMedal(true);
		}
	}

	private void DisplayNote(InstrumentItem.InstrumentId _instrumentID)
	{
		// For each instrument whose id matches, records its card and broadcasts a respawn for that
		// id; the last match supplies m_currentCard.
		InstanciateThisInstrument instanciateThisInstrument = delegate(InstrumentItem instrument, InstrumentItem.InstrumentId item)
		{
			if (instrument.m_InstrumentId == item)
			{
				m_currentCard = m_MapOfInstruments[instrument.m_InstrumentId];
				OrganicRespawnEvent evt = new OrganicRespawnEvent(instrument.m_InstrumentId);
				EventManager.Instance.SendEvent(evt);
			}
		};
		if (m_currentCard)
		{
			m_currentCard.SetActive(false);
		}
		for (uint i = 0u; i < m_arrayOfInstruments.Length; i++)
		{
			instanciateThisInstrument(m_arrayOfInstruments[i], _instrumentID);
		}
		m_currentCard.SetActive(true);
		m_currentCard.transform.position = m_CardTransform.position;
		m_currentCard.transform.rotation = m_CardTransform.rotation;
		m_currentCard.transform.localScale = m_CardTransform.localScale;
		m_waitingNote = true;
		AkSoundEngine.PostEvent(m_wwiseScreenGlitchID, gameObject);
	}

	private void HideCurrentNote()
	{
		m_waitingNote = false;
		if (m_currentCard)
		{
			m_currentCard.SetActive(false);
		}
	}

	private void OnGrabEvent(GameplayEvent _event)
	{
		GrabEvent grabEvent = (GrabEvent)_event;
		// A release while a right note is pending shows the next card after one second.
		if (grabEvent != null && !grabEvent.m_take && m_goodNoteAlreadyPlayed)
		{
			StartCoroutine(AskNewInstrument(1f));
		}
	}

	private void OnInstrumentThrownPlayGoodNote(GameplayEvent _event)
	{
		OrganicTHrownItemPlayNote organicTHrownItemPlayNote = (OrganicTHrownItemPlayNote)_event;
		// A thrown instrument replaying the current note also advances; m_currentNote > 0 keeps
		// the index in range.
		if (organicTHrownItemPlayNote != null && m_goodNoteAlreadyPlayed && m_currentNote > 0 && organicTHrownItemPlayNote.m_instrumentId == m_musiqueSheet[m_currentNote - 1])
		{
			StartCoroutine(AskNewInstrument(1f));
		}
	}

	private void OnSoundPlayed(GameplayEvent _event)
	{
		m_timeSinceLastNote = 0f;
		if (m_waitingNote)
		{
			OrganicSoundEvent organicSoundEvent = (OrganicSoundEvent)_event;
			if (organicSoundEvent.m_instrumentId == m_musiqueSheet[m_currentNote - 1])
			{
				// Only the first right sound per note scores; later ones are ignored until the
				// next card.
				if (!m_goodNoteAlreadyPlayed)
				{
					if (m_scorePoints != null)
					{
						m_scorePoints.AddSuccess();
					}
					if (this.OnGoodSoundPlayed != null)
					{
						this.OnGoodSoundPlayed();
					}
					if (EndScore())
					{
						FinishGame();
					}
					else
					{
						m_goodNoteAlreadyPlayed = true;
						HideCurrentNote();
						if (m_CardGood)
						{
							m_CardGood.SetActive(true);
						}
					}
					// m_currentNote equals Length - 1 while the second-to-last note is awaited (7
					// of 8), so OnLastNote fires just before the final card.
					if (m_currentNote == m_musiqueSheet.Length - 1 && this.OnLastNote != null)
					{
						this.OnLastNote();
					}
				}
			}
			else
			{
				// An error counts once per note, while OnWrongSoundPlayed fires for every wrong
				// sound.
				if (m_scorePoints != null && m_lastFailIndex != m_currentNote)
				{
					m_lastFailIndex = m_currentNote;
					m_scorePoints.AddError();
				}
				if (this.OnWrongSoundPlayed != null)
				{
					this.OnWrongSoundPlayed();
				}
			}
		}
	}

	private void OnTriggerEnter(Collider collision)
	{
		if (AIUtils.IsToy(collision.gameObject))
		{
			// Only one toy is tracked; a newer entry replaces it, and leaving clears it, which
			// ends every running RespawnToy loop.
			m_toyInRespawnZone = collision.gameObject;
			StartCoroutine(RespawnToy());
		}
	}

	private void OnTriggerExit(Collider collision)
	{
		if (AIUtils.IsToy(collision.gameObject))
		{
			m_toyInRespawnZone = null;
		}
	}

	private IEnumerator RespawnToy()
	{
		while (m_toyInRespawnZone)
		{
			GameplayEventSystem eventSystem = m_toyInRespawnZone.GetComponent<GameplayEventSystem>();
			if (eventSystem)
			{
				RespawnEvent evt = new RespawnEvent();
				eventSystem.SendEvent(evt);
			}
			// Not a wait instruction, so the loop runs again next frame.
			yield return false;
		}
	}

	private void SpawnInstruments()
	{
		StartCoroutine(ActivateAll());
	}

	public void StartOrganPlay()
	{
		StartCoroutine(AskNewInstrument(0f));
	}

	public void HideInstruments()
	{
		foreach (ItemMusic itemMusic in m_InstrumentOnTheKeyboard)
		{
			itemMusic.gameObject.SetActive(false);
		}
	}

	private IEnumerator ActivateAll()
	{
		foreach (ItemMusic instruments in m_InstrumentOnTheKeyboard)
		{
			// Half a second apart, each instrument is shown and played once. The intro NPC looks
			// at it if it has a controller, and a respawn effect plays at organ height.
			yield return Yielders.Get(0.5f);
			instruments.gameObject.SetActive(true);
			instruments.Play();
			if (m_playerIntroPOI.m_npcController)
			{
				m_playerIntroPOI.m_npcController.m_blackboard.SetValue("LookAtTarget", instruments.transform);
			}
			Vector3 fxPosition = instruments.transform.position;
			fxPosition.y = m_organHeight;
			FXPoolManager.Instance.PlayFX(FXPoolManager.Instance.m_respawnFX, fxPosition);
		}
		yield return Yielders.Get(1f);
		allInstrumentsAreSpawned = true;
		if (!SaveData.IsCodePicked(Levels.Stadium))
		{
			StartCoroutine(FirstNoteReminder());
		}
	}
}
