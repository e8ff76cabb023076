using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace MallMiniGame{
    // controleur qui permet de gérer le spawn des ingrédients dans le magasin
    public class MallIngredientsSpawnController : Singleton<MallIngredientsSpawnController> {
        // Spawn positions for each waypoint (se remplit automatiquement avec chaque spawn point en runtime, a besoin d'être ajouté sur chaque waypoint pour fonctionner)
        [SerializeField] public List<WaypointSpawnPositions> waypointSpawnPositions;

        // emplacements disponibles au début du minigame // permet de "partager" les objets pour qu'il ne soient pas tous au même endroit
        List<IngredientSpawnPoint> availableSpawnPoints;
        // spawn points disponibles en fonction du point de téléportation actuel
        List<IngredientSpawnPoint> currentSpawnPoints;

        // waypoint qui est actif au début du minigame, ordonnée depuis le serveur
        [HideInInspector] public int activeTeleportWaypointIndex;
        

        // intervalle de spawn des ingrédients
        [SerializeField] public Vector2 spawnIngredientsInterval;
        
        // id des ingrédients "obligatoires" à trouver pour le checklist
        List<ShelfIngredientScriptableObject> unregenerableIngredients;
        // listes d'ingrédients cachés ou activés qui peuvent se recréer en jeu une fois collectés
        List<ShelfIngredientScriptableObject> regenerableIngredients;

        GameObject currentTeleportWaypoint;

        // liste des ingrédients pour attrapper avec le lasso
        List<Ingredient> ingredientsForRabbids;
        public static event Action<List<Ingredient>> OnIngredientsSpawnEvent;

        // reference au controleur qui permet de gérer la prise des screen shots des ingrédients
        [SerializeField] CheckSpawnPoint checkSp;

        // masque de calque qui sert a fixer la position d'un objet au sol
        [SerializeField] public LayerMask checkHeightLayerMask;
        
        // nombre de frames pendant lesquelles le jeu fera spawn les ingrts au début
        [SerializeField] public int framesSpawnCount;

        
        /// <summary>
        /// On a first visit only waypoint 0's points are in the pool. currentTeleportWaypoint stays
        /// unset and no points are toggled. On later visits every waypoint's points are in the
        /// pool, and the starting waypoint comes from activeTeleportWaypointIndex, which must be a
        /// valid index.
        /// </summary>
        void Start () {
            // The inspector value is always replaced by the ChameleonPhysics layer.
            checkHeightLayerMask = LayerMask.GetMask("ChameleonPhysics");
            availableSpawnPoints = new List<IngredientSpawnPoint>();
            
            // on doit s'assurer de game le premier teleport est le point de départ du rabbid
            if(!SaveData.IsCodePicked(Levels.Mall)){
                availableSpawnPoints.AddRange(waypointSpawnPositions[0].spawnPoints);
                currentSpawnPoints = new List<IngredientSpawnPoint>(waypointSpawnPositions[0].spawnPoints);
            }
            else{
                for(int i=0; i < waypointSpawnPositions.Count; i++){
                    availableSpawnPoints.AddRange(waypointSpawnPositions[i].spawnPoints);
                }
                onChangeTeleportWaypoint(waypointSpawnPositions[activeTeleportWaypointIndex].connectedWaypoint);
            }
            // Must exist before spawnIngredient adds checklist ingredients to it.
            ingredientsForRabbids = new List<Ingredient>();
        }

        void OnEnable(){
            Ingredient.OnRepoolObjectEvent += OnRepoolIngredient;
            Ingredient.OnRepositionChecklistIngredientEvent += onRepositionIngredient;
            IngredientsManager.OnSelectUnregenerableIngredientsEvent += onSelectUnregenerableIngredients;
            IngredientsManager.OnSelectShelfIngredientsEvent += onSelectRegenerableIngredients;
            itemTeleportGun.OnTeleportToWaypointEvent += onChangeTeleportWaypoint;
        }

        void OnDisable(){
            Ingredient.OnRepoolObjectEvent -= OnRepoolIngredient;
            Ingredient.OnRepositionChecklistIngredientEvent -= onRepositionIngredient;
            IngredientsManager.OnSelectUnregenerableIngredientsEvent -= onSelectUnregenerableIngredients;
            IngredientsManager.OnSelectShelfIngredientsEvent -= onSelectRegenerableIngredients;
            itemTeleportGun.OnTeleportToWaypointEvent -= onChangeTeleportWaypoint;
        }

        /// <summary>
        /// Throws instead of returning null when no checklist ingredient has this id.
        /// </summary>
        public Ingredient GetChecklistIngredientWithId(IngredientsIDs _id){
            Ingredient ingredient = ingredientsForRabbids.Find(x => x.details.ingredientId == _id);
            if(ingredient != null){
                return ingredient;
            }
            throw new System.Exception("Specified object is not in the checklist ingredients.");
        }


        //=========================================================================
        // Select and Spawn Ingredients

        void onSelectUnregenerableIngredients(List<ShelfIngredientScriptableObject> _list){
            // Copied, because spawnChecklistIngredients removes from this list.
            unregenerableIngredients = new List<ShelfIngredientScriptableObject>(_list);
        }

        /// <summary>
        /// Starts the initial spawn. The unregenerable list must have been received first, because
        /// spawnIngredients reads its Count.
        /// </summary>
        void onSelectRegenerableIngredients(List<ShelfIngredientScriptableObject> _list){
            regenerableIngredients = new List<ShelfIngredientScriptableObject>(_list);
            StartCoroutine(spawnIngredients());
        }

        /// <summary>
        /// Only the matching waypoint's points are activated, and all others are turned off. If
        /// nothing matches, every point goes off and currentSpawnPoints keeps its old list.
        /// </summary>
        void onChangeTeleportWaypoint(GameObject _newWaypoint){
            if(currentTeleportWaypoint == _newWaypoint){
                return;
            }
            for(int i=0; i < waypointSpawnPositions.Count; i++){
                if(waypointSpawnPositions[i].connectedWaypoint == _newWaypoint){
                    setSpawnPointsStatus(waypointSpawnPositions[i].spawnPoints, true);
                    currentSpawnPoints = new List<IngredientSpawnPoint>(waypointSpawnPositions[i].spawnPoints);
                }
                else{
                    setSpawnPointsStatus(waypointSpawnPositions[i].spawnPoints, false);
                }
            }
            currentTeleportWaypoint = _newWaypoint;
        }

        void setSpawnPointsStatus(List<IngredientSpawnPoint> _spawnPoints, bool _status){
            for(int i=0; i < _spawnPoints.Count; i++){
                _spawnPoints[i].gameObject.SetActive(_status);
            }
        }

        void spawnIngredient(IngredientSpawnPoint _spawnPoint, ShelfIngredientScriptableObject _ingredient, bool _isOnChecklist, bool _useSmoke = true){
            // The spawn point is checked before the pooled ingredient is placed there.
            checkSp.CheckSp(_spawnPoint.transform.position, _spawnPoint.transform.rotation); // on prend le screenshot du point pour avoir l'info si le point est en combat ou pas
            // The pool id is the ingredient id's enum name.
            Ingredient ing = (Ingredient)itemChameleonGun.poolManager.GetObjectOfType(typeof(Ingredient), _ingredient.ingredientId.ToString());
            ing.Init(_spawnPoint, _ingredient, _isOnChecklist, _useSmoke);
            if(_isOnChecklist) ingredientsForRabbids.Add(ing);
        }

        IEnumerator spawnIngredients(){
            // on attend une frame pour laisser le temps aux scripts qui prennent des informations dans InGame de se remplir
            yield return null;

            //===========================================================================================
            // lance les spawn de chaque ingrédients au spawn point
            int remainingFrames = framesSpawnCount;
            // framesSpawnCount must be above zero. For example, 50 points over 10 frames gives 50
            // / 10 + 1 = 6 per frame.
            int objsPerFrame = availableSpawnPoints.Count / remainingFrames + 1;
            while (availableSpawnPoints.Count > 0) {
                int randomPosition = UnityEngine.Random.Range(0, availableSpawnPoints.Count);
                // Checklist ingredients are placed first, one per random point, until none are
                // left. The remaining points get random regenerable ones. If there are more
                // checklist ingredients than points, some are never spawned.
                if(unregenerableIngredients.Count > 0){
                    spawnChecklistIngredients(availableSpawnPoints[randomPosition], false);
                }
                else{
                    spawnRandomIngredient(availableSpawnPoints[randomPosition], false);
                }
                availableSpawnPoints.RemoveAt(randomPosition);

                // A frame is yielded when the remaining count falls below remainingFrames ×
                // objsPerFrame. With 50 and 6, the first yields come at 49 < 60 and 48 < 54. Once
                // remainingFrames reaches 0, the rest spawn in the same frame.
                if(remainingFrames >  0 && (availableSpawnPoints.Count < remainingFrames * objsPerFrame)) {
                    remainingFrames--;
                    yield return null;
                }
            }

            //===========================================================================================
            // update le diplay des objets à attraper
            OnIngredientsSpawnEvent.Fire(ingredientsForRabbids);
        }

        void spawnChecklistIngredients(IngredientSpawnPoint _spawnPoint, bool _useSmoke = true){
            spawnIngredient(_spawnPoint, unregenerableIngredients[0], true, _useSmoke);
            unregenerableIngredients.RemoveAt(0);
        }

        void spawnRandomIngredient(IngredientSpawnPoint _spawnPoint, bool _useSmoke = true){
            // regenerableIngredients must not be empty.
            int randomIngredientIndex = UnityEngine.Random.Range(0, regenerableIngredients.Count);
            spawnIngredient(_spawnPoint, regenerableIngredients[randomIngredientIndex], false, _useSmoke);
        }

        void OnRepoolIngredient(){
            // This local list hides the field. It holds the current waypoint's points that are
            // empty and not already reserved.
            List<IngredientSpawnPoint> availableSpawnPoints = currentSpawnPoints.FindAll(x => x.ingredientRef == null && !x.willBeUsedForReposition);
            if(availableSpawnPoints.Count == 0) return;
            int availableSpawnPointRandomIndex = UnityEngine.Random.Range(0, availableSpawnPoints.Count);
            // The reservation keeps another repool from picking the same point during the wait. It
            // is cleared after the spawn.
            availableSpawnPoints[availableSpawnPointRandomIndex].willBeUsedForReposition = true;

            StartCoroutine(StaticMethods.waitToPopulateSpawnPoint(1, availableSpawnPoints[availableSpawnPointRandomIndex], (spawnPoint)=>{
                spawnRandomIngredient(spawnPoint);
                spawnPoint.willBeUsedForReposition = false;
            })); // permet d'attendre un temps avant de spawn le nouvel objet
        }

        void onRepositionIngredient(Ingredient _ingredient){
            // Only points holding a non-checklist ingredient are candidates. That ingredient is
            // repooled to make room for the checklist one.
            List<IngredientSpawnPoint> availableSpawnPoints = currentSpawnPoints.FindAll(x => x.ingredientRef != null && !x.ingredientRef.IsOnChecklist);
            if(availableSpawnPoints.Count == 0) return;
            int availableSpawnPointRandomIndex = UnityEngine.Random.Range(0, availableSpawnPoints.Count);
            if(availableSpawnPoints[availableSpawnPointRandomIndex].ingredientRef != null){
                availableSpawnPoints[availableSpawnPointRandomIndex].ingredientRef.RepoolObject();
            }
            availableSpawnPoints[availableSpawnPointRandomIndex].willBeUsedForReposition = true;

            // Smoke is shown 0.15 below the ingredient, along its up axis, before it is moved off
            // screen.
            _ingredient.ShowSmoke(null, _ingredient.transform.position - _ingredient.transform.up * 0.15f, false);
            _ingredient.showRepositionSmoke();
            _ingredient.MoveOffscreen();

            StartCoroutine(StaticMethods.waitToPopulateSpawnPoint(1, _ingredient, availableSpawnPoints[availableSpawnPointRandomIndex], (ing, spP)=>{
                ing.RepositionIngredient(spP, ing.details, true);
                spP.willBeUsedForReposition = false;
            })); // permet d'attendre un temps avant de spawn le nouvel objet
        }

    }
}
