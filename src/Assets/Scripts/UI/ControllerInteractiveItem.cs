using UnityEngine;
using System;

/// <summary>
/// The raycaster reaches this component through the collider its ray hits, so a collider must be
/// present.
/// </summary>
[RequireComponent(typeof (BoxCollider))]
public class ControllerInteractiveItem : MonoBehaviour
{
	public event Action OnOver;                 // Called when the gaze moves over this object
	public event Action OnOut;                  // Called when the gaze leaves this object
	public event Action OnClick;                // Called when click input is detected whilst the gaze is over this object.
	public event Action OnDoubleClick;          // Called when double click input is detected whilst the gaze is over this object.
	public event Action OnUp;			        // Called when ALT fire is released whilst the gaze is over this object.
	public event Action OnDown;                 // Called when ALT fire is pressed whilst the gaze is over this object.

	// The objects material is changed depending on whether it's the active object or not.
	public Renderer m_Renderer;                 // A renderer to change the material of when the active state changes.
	public Material m_HighLight;                // The material used to highlight the object.
	public Material m_Normal;                   // The material used to show the object as not being looked at.

	private bool m_IsOver;
	public bool IsOver                         { get { return m_IsOver; } }

	/// <summary>
	/// The raycaster calls this once when its ray first lands on the item, not every frame while it
	/// stays.
	/// </summary>
	public void Over()
	{
		m_IsOver = true;
		// If the Renderer isn't null set it's material to the HighLight material.
		if (m_Renderer)
		{
			m_Renderer.material = m_HighLight;
		}

		// If the event has subscribers call it.
		if (OnOver != null)
			OnOver ();
	}

	public void Out()
	{
		// The gaze has left the item so set it to inactive and set the renderer to the Normal state.
		m_IsOver = false;

		if (m_Renderer)
		{
			m_Renderer.material = m_Normal;
		}

		// If the event has subscribers call it.
		if (OnOut != null)
			OnOut ();
	}


	/// <summary>
	/// Click, DoubleClick, Up and Down reach an item only while it is the raycaster's current
	/// target. IsOver is not checked here.
	/// </summary>
	public void Click()
	{
		// If the event has subscribers call it.
		if (OnClick != null)
			OnClick ();
	}


	public void DoubleClick()
	{
		// If the event has subscribers call it.
		if (OnDoubleClick != null)
			OnDoubleClick ();
	}

	public void Up()
	{
		// If the event has subscribers call it.
		if (OnUp != null)
			OnUp ();
	}

	public void Down ()
	{
		// If the event has subscribers call it.
		if (OnDown != null)
			OnDown ();
	}
}
