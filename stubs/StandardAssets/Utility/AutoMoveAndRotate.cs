// Stand-in for Unity's Standard Assets UnityStandardAssets.Utility.AutoMoveAndRotate: moves and turns its transform
// each frame by moveUnitsPerSecond and rotateDegreesPerSecond (each in its own space) times the frame's time, the
// unscaled one if ignoreTimescale. The game (Toy_POI) enables and disables it.
using System;
using UnityEngine;

namespace UnityStandardAssets.Utility
{
	public class AutoMoveAndRotate : MonoBehaviour
	{
		[Serializable]
		public class Vector3andSpace
		{
			public Vector3 value;
			public Space space = Space.Self;
		}

		public Vector3andSpace moveUnitsPerSecond = new Vector3andSpace();
		public Vector3andSpace rotateDegreesPerSecond = new Vector3andSpace();
		public bool ignoreTimescale;

		void Update()
		{
			float deltaTime = ignoreTimescale ? Time.unscaledDeltaTime : Time.deltaTime;
			transform.Translate(moveUnitsPerSecond.value * deltaTime, moveUnitsPerSecond.space);
			transform.Rotate(rotateDegreesPerSecond.value * deltaTime, rotateDegreesPerSecond.space);
		}
	}
}
