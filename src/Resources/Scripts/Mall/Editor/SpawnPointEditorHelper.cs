/*
 * Declares an empty component with no members; warning 0109 is suppressed first.
 */
#pragma warning disable 0109

namespace MallMiniGame
{
	using UnityEngine;

	public class SpawnPointEditorHelper : MonoBehaviour
	{
		
	}
}
