/*
 * Asset tying one ingredient ID to its UI asset and its projectile asset, as listed in an
 * available-ingredients list.
 */
using UnityEngine;

namespace MallMiniGame
{
    [CreateAssetMenu(fileName = "ShelfIngredient", menuName = "MallMiniGame/Create Shelf Ingredient")]
    public class ShelfIngredientScriptableObject : ScriptableObject
    {
        [SerializeField]
        public IngredientsIDs ingredientId;
        [SerializeField]
        public UIIngredientScriptableObject uiIngredientRef;
        [SerializeField]
        public ProjectileScriptableObject projectileRef;
        [SerializeField]
        public float chameleonOffset;
        /// <summary>
        /// Serialized but hidden in the inspector.
        /// </summary>
        [SerializeField, HideInInspector]
        public int quantity;
    }
}
