// Stand-in for Google VR 1.x GvrControllerVisual, the controller model (its renderer is public in the project's
// copy, private in the SDK). It draws nothing: the game only shows, hides and places its renderer.
using UnityEngine;

public class GvrControllerVisual : MonoBehaviour
{
	public Renderer controllerRenderer;
}
