/*
 * Pairs an ingredient ID with a serialized object reference.
 */
using UnityEngine;

namespace MallMiniGame
{
    [System.Serializable]
    public class IdObject
    {
        [SerializeField]
        public IngredientsIDs ingredientId;
        [SerializeField]
        public GameObject objectReference;
    }
}
