/*
 * At Start, randomly chooses checklist ingredients from the kinds without projectiles, then shelf
 * kinds from the rest plus the projectile kinds, and broadcasts the three lists through static
 * events. Checklist picks are removed before the shelf draw, so the two selections never share a
 * kind.
 */
using System;
using System.Collections.Generic;
using Vallara.XR.ShelfGame;
using UnityEngine;

namespace MallMiniGame
{
    /// <summary>
    /// Singleton also read by Ingredient for its timing and force settings.
    /// </summary>
    public class IngredientsManager : Singleton<IngredientsManager>
    {
        public static event Action<List<UIIngredientScriptableObject>> OnSelectChecklistIngredientsEvent;
        public static event Action<List<ShelfIngredientScriptableObject>> OnSelectUnregenerableIngredientsEvent;
        public static event Action<List<ShelfIngredientScriptableObject>> OnSelectShelfIngredientsEvent;


        [SerializeField]
        private AvailableIngredientsScriptableObject allIngredients;
        [SerializeField]
        private int numberOfNeededIngredients;
        [SerializeField]
        private int numberOfDifferentShelfIngredients;
        /// <summary>
        /// Seconds range (min, max) before a non-checklist ingredient is repooled.
        /// </summary>
        [SerializeField]
        public Vector2 repoolTimeForNormalIngredients;
        /// <summary>
        /// Seconds before a checklist ingredient is repositioned.
        /// </summary>
        [SerializeField]
        public int reposionTimeForChecklistIngredients;
        [SerializeField]
        public float forceDirectionMultiplier;

        private List<UIIngredientScriptableObject> checklistIngredients;
        private List<ShelfIngredientScriptableObject> unregenerableIngredients;
        private List<ShelfIngredientScriptableObject> shelfIngredients;

        private void Start()
        {
            createIngredientsList();
        }

        private void createIngredientsList()
        {
            // Seeds with the current millisecond, a value from 0 to 999.
            UnityEngine.Random.InitState(DateTime.Now.Millisecond);
            var randomIndex = 0;
            checklistIngredients = new List<UIIngredientScriptableObject>();
            unregenerableIngredients = new List<ShelfIngredientScriptableObject>();
            shelfIngredients = new List<ShelfIngredientScriptableObject>();

            var hasProjectileIngredients = allIngredients.availableIngredients.FindAll(x => x.projectileRef != null);
            var allIngredientsWithouProjectiles = new List<ShelfIngredientScriptableObject>(allIngredients.availableIngredients);
            allIngredientsWithouProjectiles.RemoveAll(x => x.projectileRef != null);
            // Example: 5 needed with 3 non-projectile kinds gives 3 picks.
            var limit = Mathf.Min(numberOfNeededIngredients, allIngredientsWithouProjectiles.Count);

            for (int i = 0; i < limit; i++)
            {
                randomIndex = UnityEngine.Random.Range(0, allIngredientsWithouProjectiles.Count);
                var item = allIngredientsWithouProjectiles[randomIndex];
                var soIndex = 1;
                // Each checklist entry needs quantity 1, written on both the shelf asset and its
                // UI asset.
                item.quantity = soIndex;
                item.uiIngredientRef.quantity = soIndex;
                checklistIngredients.Add(item.uiIngredientRef);
                unregenerableIngredients.Add(item);
                // Removing the pick prevents drawing the same kind twice.
                allIngredientsWithouProjectiles.RemoveAt(randomIndex);
            }

            // Projectile kinds can only appear on shelves, never on the checklist.
            allIngredientsWithouProjectiles.AddRange(hasProjectileIngredients);
            var shelfLimit = Mathf.Min(numberOfDifferentShelfIngredients, allIngredientsWithouProjectiles.Count);
            for (int i = 0; i < shelfLimit; i++)
            {
                randomIndex = UnityEngine.Random.Range(0, allIngredientsWithouProjectiles.Count);
                shelfIngredients.Add(allIngredientsWithouProjectiles[randomIndex]);
                allIngredientsWithouProjectiles.RemoveAt(randomIndex);
            }

            // Subscribers registered after Start miss these lists.
            OnSelectChecklistIngredientsEvent?.Fire(checklistIngredients);
            OnSelectUnregenerableIngredientsEvent?.Fire(unregenerableIngredients);
            OnSelectShelfIngredientsEvent?.Fire(shelfIngredients);
        }
    }
}
