// Stand-in for DOTween Pro's DG.Tweening.DOTweenPath: the component holding a path drawn in the editor, whose settings
// MallMiniGame.TransformExtensions.DOCopyPath gives to a DOPath tween of another Transform. Defaults are DOTween Pro's.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public class DOTweenPath : MonoBehaviour
	{
		public List<Vector3> wps = new List<Vector3>();
		public float duration = 1f;
		public bool isSpeedBased;
		public PathType pathType = PathType.Linear;
		public PathMode pathMode = PathMode.Full3D;
		public int pathResolution = 10;
		public Color pathColor = new Color(1f, 1f, 1f, 0.5f);
		public bool isClosedPath;
		public float lookAhead = 0.01f;
		public int loops = 1;
		public LoopType loopType = LoopType.Restart;
		public Ease easeType = Ease.OutQuad;
	}
}
