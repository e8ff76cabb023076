/*
 * Asset listing the shelf ingredients available under a list name, creatable from the MallMiniGame
 * asset menu.
 */
using System.Collections.Generic;

using UnityEngine;

namespace MallMiniGame
{
    [CreateAssetMenu(fileName = "AvailableIngredients", menuName = "MallMiniGame/Create Available Ingredients List")]
    public class AvailableIngredientsScriptableObject : ScriptableObject
    {
        [SerializeField]
        public string listName;

        [SerializeField]
        public List<ShelfIngredientScriptableObject> availableIngredients;
    }
}
