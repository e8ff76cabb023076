/*
 * Asset pairing an ingredient ID with a quantity for the user interface.
 */
using UnityEngine;

namespace MallMiniGame
{
    [CreateAssetMenu(fileName = "UIIngredient", menuName = "MallMiniGame/Create UIIngredient")]
    public class UIIngredientScriptableObject : ScriptableObject
    {
        [SerializeField]
        public IngredientsIDs ingredientId;
        [SerializeField]
        public int quantity;
    }
}
