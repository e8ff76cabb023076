/*
 * Holds six public sound ID fields for chameleon actions (tongue, grab, throw, swallow, impact,
 * bad taste), hidden from the Inspector.
 */
using UnityEngine;

namespace MallMiniGame
{
	public class ChameleonSFX : MonoBehaviour
	{
		[HideInInspector]
		public uint wwiseThrowTongueID;
		[HideInInspector]
		public uint wwiseGrabObjectID;
		[HideInInspector]
		public uint wwiseThrowObjectID;
		[HideInInspector]
		public uint wwiseSwallowObjectID;
		[HideInInspector]
		public uint wwiseObjectImpactID;
		[HideInInspector]
		public uint wwiseBadTasteID;
	}
}
