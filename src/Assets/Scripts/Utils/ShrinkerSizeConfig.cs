/*
 * Asset that pairs a shrink size with its scale, UI object and line renderer width.
 */
using UnityEngine;

[CreateAssetMenu ( fileName = "ShrinkerSizeConfig_", menuName = "Utils/ShrinkerSizeConfig" )]
public class ShrinkerSizeConfig : ScriptableObject {
	public GiantEvent.shrinkSize m_size;
	public Vector3 m_scale;
	public GameObject m_UIGameObject;
	public float m_LineRendererWidth = 0.01f;	
}
