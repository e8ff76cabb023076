/*
 * Additive animation data: an animator layer, a hidden second-frame value, and a hidden state hash
 * used with Animator.Play.
 */
using UnityEngine;
using System;

public abstract class AdditiveAnim
{
    public int m_layer;
	[HideInInspector]
	public float m_secondFrame;
}

[Serializable]
public class AdditiveAnimation : AdditiveAnim
{
	[HideInInspector]
	public int m_hash;
}
