/*
 * Raises a static event with this object when it collides, at most once every three frames: after
 * firing at frame 100, the next can fire at frame 103.
 */
using System;
using UnityEngine;

namespace MallMiniGame
{
    public class ChameleonObjectThrownFX : MonoBehaviour
    {
        public static event Action<GameObject> ObjectThrownFXEvent;

        private int m_lastFrame;

        private void OnCollisionEnter(Collision _other)
        {
            if (Time.frameCount > m_lastFrame + 2)
            {
                ObjectThrownFXEvent.Fire(gameObject);
                m_lastFrame = Time.frameCount;
            }
        }
    }
}
