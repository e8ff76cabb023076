/*
 * Keeps, for each effect prefab named by an FXEvent, the instance last obtained from the
 * FXPoolManager singleton, so a later disable event for that prefab stops the same instance.
 * ManageEvent picks enable or disable from m_disable, and enabling moves the instance to one of
 * the anchor transforms given to the constructor.
 */
using UnityEngine;
using System.Collections.Generic;

public class FXLauncher
{
	/// <summary>
	/// Index 0 supplies the rotation for unparented effects, and m_posIndex picks the anchor; an
	/// index out of range throws.
	/// </summary>
	private Transform[] m_transform;
	/// <summary>
	/// The value is set to null by DisableFX, so ContainsKey alone does not mean the effect is
	/// playing.
	/// </summary>
	private Dictionary<GameObject, GameObject> m_fxs = new Dictionary<GameObject, GameObject>();

	public FXLauncher(Transform[] tr)
	{
		m_transform = tr;
	}

	public void EnableFX(FXEvent _fxEvent)
	{
		GameObject fxGo = null;
		// an instance the pool deactivated (cleanup, instant stop) is back in the pool: take one from it
		if (m_fxs.ContainsKey(_fxEvent.m_fx) && m_fxs[_fxEvent.m_fx] != null && m_fxs[_fxEvent.m_fx].activeSelf)
		{
			fxGo = m_fxs[_fxEvent.m_fx];
			// Only the first ParticleSystem found among the children is restarted on this path.
			fxGo.GetComponentInChildren<ParticleSystem>().Play();
		}
		else
		{
			fxGo = FXPoolManager.Instance.PlayFX(_fxEvent.m_fx);
		}

		if (fxGo != null)
		{
			m_fxs[_fxEvent.m_fx] = fxGo;
			if (_fxEvent.m_parented)
				fxGo.transform.SetParent(m_transform[_fxEvent.m_posIndex], false);
			else
				fxGo.transform.rotation = m_transform[0].rotation;
			fxGo.transform.position = m_transform[_fxEvent.m_posIndex].position;
		}
	}

	public void DisableFX(FXEvent _fxEvent)
	{
		if (m_fxs.ContainsKey(_fxEvent.m_fx) && m_fxs[_fxEvent.m_fx] != null)
		{
			if (_fxEvent.m_intantDisable)
				FXPoolManager.Instance.InstantStopFX(m_fxs[_fxEvent.m_fx]);
			else
				FXPoolManager.Instance.StopFX(m_fxs[_fxEvent.m_fx]);
			m_fxs[_fxEvent.m_fx] = null;
		}
	}

	public void ManageEvent(FXEvent _fxEvent)
	{
		if (_fxEvent.m_disable)
			DisableFX(_fxEvent);
		else
			EnableFX(_fxEvent);
	}
}
