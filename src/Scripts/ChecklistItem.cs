/*
 * Tracks one checklist ingredient: its ID, dot index, status and how many units are still needed,
 * plus the object shown for it. SetIngredientDetails loads the starting count from the ingredient
 * data. Collecting lowers that count and releasing raises it, and neither clamps it.
 */
using System;
using UnityEngine;

namespace MallMiniGame
{
    [Serializable]
    public class ChecklistItem
    {
        public IngredientsIDs ingredientId;
        public int dotIndex;
        public ChecklistIngredientStatus status { get; private set; }
        
        private GameObject displayIngredient;
        private int requiredQuantity;

        /// <summary>
        /// All three read the same count. With a quantity of 2, two collections reach 0, which
        /// makes IsCollected and CanBeReleased true and CanBeCollected false.
        /// </summary>
        public bool IsCollected => requiredQuantity == 0;
        public bool CanBeCollected => requiredQuantity > 0;
        public bool CanBeReleased => requiredQuantity == 0;

        public void SetIngredientDetails(UIIngredientScriptableObject _ingredient, int _index, GameObject _displayIngredient)
        {
            requiredQuantity = _ingredient.quantity;
            ingredientId = _ingredient.ingredientId;
            dotIndex = _index;
            displayIngredient = _displayIngredient;
        }

        public void SetIngredientStatus(ChecklistIngredientStatus _status)
        {
            status = _status;
        }
        
        public void CollectIngredient()
        {
            requiredQuantity--;
        }
        
        public void ReleaseIngredient()
        {
            requiredQuantity++;
        }
        
        public void ShowIngredient()
        {
            displayIngredient.SetActive(true);
        }

        public void HideIngredient()
        {
            displayIngredient.SetActive(false);
        }
    }
}
