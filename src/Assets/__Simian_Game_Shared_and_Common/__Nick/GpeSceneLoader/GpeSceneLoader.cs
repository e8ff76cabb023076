/*
 * A spinning object that loads a scene when hit. On start it registers for hit events on its own
 * event system. It then uses m_UnlockCondition and the player's progress flags to decide whether
 * it is locked. A locked one is tinted with m_LockedColor and its box collider is disabled. An
 * unlocked one turns about Y and loads m_sceneToLoadStr on the first hit only.
 */
using UnityEngine;

public class GpeSceneLoader : MonoBehaviour
{
	public enum UnlockCondition
	{
		Locked,
		Unlocked,
		SurgeryComplete,
		StadiumComplete,
		MallComplete
	}

	[HideInInspector]
	[SerializeField]
	private string m_sceneToLoadStr;

	private bool mb_hit;

	public GameplayEventSystem m_GameplayEventSystem;

	private bool m_IsLocked = true;

	public UnlockCondition m_UnlockCondition = UnlockCondition.Unlocked;

	public Color m_LockedColor = new Color(1f, 1f, 1f, 0.5f);

	private void Start()
	{
		m_GameplayEventSystem = GetComponent<GameplayEventSystem>();
		if (m_GameplayEventSystem)
		{
			m_GameplayEventSystem.RegisterListener<HitEvent>(OnHit);
		}
		switch (m_UnlockCondition)
		{
		case UnlockCondition.Locked:
			m_IsLocked = true;
			break;
		case UnlockCondition.Unlocked:
			m_IsLocked = false;
			break;
		case UnlockCondition.SurgeryComplete:
			m_IsLocked = !PlayerManager.Instance.m_SurgeryComplete;
			break;
		case UnlockCondition.StadiumComplete:
			m_IsLocked = !PlayerManager.Instance.m_StadiumComplete;
			break;
		case UnlockCondition.MallComplete:
			m_IsLocked = !PlayerManager.Instance.m_MallComplete;
			break;
		}
		if (!m_IsLocked)
		{
			return;
		}
		MeshRenderer[] renderers = GetComponents<MeshRenderer>();
		for (int i = 0; i < renderers.Length; i++)
		{
			renderers[i].material.color = m_LockedColor;
		}
		BoxCollider boxCollider = GetComponent<BoxCollider>();
		if (boxCollider != null)
		{
			boxCollider.enabled = false;
		}
	}

	private void Update()
	{
		if (!m_IsLocked)
		{
			// Transform.Rotate takes degrees, so this turns the object 1 degree per second.
			transform.Rotate(Constant.Vector3.up, 1f * Time.deltaTime);
		}
	}

	private void SetIsLocked(bool b)
	{
		m_IsLocked = b;
	}

	public void OnHit(GameplayEvent _event)
	{
		if (!m_IsLocked && !mb_hit)
		{
			// mb_hit is never cleared, so repeated hits start only one load.
			mb_hit = true;
			loadingManager.Instance.LoadScene(m_sceneToLoadStr, _loadingScreenImmediate: true);
		}
	}
}
