/*
 * Plays a sprite-sheet animation by stepping a texture offset on the renderer's material. Awake
 * builds a grid of offsets, one per cell, and caches it in a static dictionary keyed by material
 * name plus property name, so later instances with the same key reuse it. Start then loops for the
 * whole play session, waiting 1/fps seconds per step and applying the next offset, starting at
 * cell startWith and wrapping around.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
namespace MallMiniGame
{
    [RequireComponent(typeof(Renderer))]
    public class MaterialAnimation : MonoBehaviour
    {
        [SerializeField]
        private string propertyName;
        [SerializeField]
        private int lines;
        [SerializeField]
        private int columns;
        [SerializeField]
        private int fps;
        [SerializeField]
        private int startWith;

        private Renderer rend;
        private YieldInstruction yieldInstruction;
        private Vector2 initOffset;

        private string frameKey;
        /// <summary>
        /// Shared across every instance; an entry is built once per key and never removed.
        /// </summary>
        private static Dictionary<string, Frame[]> frames = new Dictionary<string, Frame[]>();

        void Awake()
        {
            if (!Application.isPlaying)
            {
                return;
            }
            rend = GetComponent<Renderer>();
            yieldInstruction = new WaitForSeconds(1f / fps);
            CreateFrames();
        }

        private void CreateFrames()
        {
            frameKey = rend.material.name + propertyName;
            if (frames.ContainsKey(frameKey))
            {
                return;
            }
            // Cells are stored row by row, each row left to right.
            frames.Add(frameKey, new Frame[lines * columns]);

            float frameHeight = 1f / lines;
            float frameWidth = 1f / columns;
            int counter = 0;
            for (int j = 0; j < lines; j++)
            {
                for (int i = 0; i < columns; i++)
                {
                    // For lines = 2 and columns = 2, frameHeight is 0.5: row 0 gives y = 1.5 and
                    // row 1 gives y = 1.0, with x = 0 and 0.5 across each row.
                    frames[frameKey][counter] = new Frame(frameWidth * i, 1f - frameHeight * j + (1f - frameHeight));
                    counter++;
                }
            }
        }

        private IEnumerator Start()
        {
            while (Application.isPlaying)
            {
                // Runs through every cell once per pass; i modulo the length wraps indices past
                // the end, so startWith = 3 on 4 cells plays 3, 0, 1, 2.
                for (int i = startWith; i < frames[frameKey].Length + startWith; i++)
                {
                    yield return yieldInstruction;
                    // The offset is only written when the material has the property, so a missing
                    // property skips silently.
                    if (rend.material.HasProperty(propertyName))
                    {
                        rend.material.SetTextureOffset(propertyName, frames[frameKey][i % frames[frameKey].Length].offset);
                    }
                }
            }
        }

        public class Frame
        {
            public Vector2 offset { get; private set; }
            public Frame(float _x, float _y)
            {
                offset = new Vector2(_x, _y);
            }
        }
    }
}
