/*
 * Tracks the mall minigame's ingredient checklist and turns ingredient events into score-dot,
 * medal and game-state updates. Static events from ingredients, rabbid behaviours and player items
 * feed handlers that change each ChecklistItem's status. Collecting and eating then call
 * CheckSessionStatus, which recounts what is left, triggers the intro, rabbid activation and
 * victory, and moves the display to the next open item. All of this shares the
 * checklistIngredients list and the index of the shown item. The checklist object is also
 * repositioned per teleport waypoint and rescaled on giant events, and timed tutorial hints are
 * played about the shown item.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MallMiniGame
{
    public class ChecklistManager : GameplayEventSystem
    {
        /// <summary>
        /// Chooses which ingredientsListPosition entry Start uses to place the checklist, so it
        /// must be a valid index into that list.
        /// </summary>
        [HideInInspector]
        public int activeTeleportWaypointIndex;

        [SerializeField]
        GameObject checklistReference;
        [SerializeField]
        List<IdObject> displayObjects;
        [SerializeField]
        UI_ScorePoints scores;
        [SerializeField]
        List<IngredientsListPosition> ingredientsListPosition;
        [SerializeField]
        List<ChecklistItem> checklistIngredients;
        [SerializeField]
        float ingredientPositionHintWaitTime;
        [SerializeField]
        float secondRunTeleportWaitTime;
        [SerializeField]
        float hintForwardAngleOffset;
        [SerializeField]
        GameObject mainCamera;

        /// <summary>
        /// Start keeps the first instance here, and any later instance destroys its own GameObject.
        /// </summary>
        public static ChecklistManager Instance;

        public int RemainingObjects
        {
            get
            {
                return remainingObjects;
            }
        }
        public bool PlayedDiscoverFirstObjectTutorial { get; private set; }
        public bool PlayedStoredFirstObjectTutorial { get; private set; }
        /// <summary>
        /// Only items that are neither collected nor destroyed are counted; CheckSessionStatus
        /// recomputes it from scratch.
        /// </summary>
        int remainingObjects = 0;
        /// <summary>
        /// Position of the item currently shown; the scroll methods and the tutorials read
        /// checklistIngredients through it, and CheckSessionStatus sets it from an item's dotIndex.
        /// </summary>
        int index;
        /// <summary>
        /// Caps the second-run teleport hint at two plays.
        /// </summary>
        int secondRunTutorialPlayed = 0;
        bool introActivated=false;
        Vector3 initialSize;
        Coroutine routine;
        GameObject currentTeleportWaypoint;
        Vector3 tutoDirection;
        Vector3 tutoRelativePoint;
        /// <summary>
        /// Local position picked for the current waypoint, kept so onWorldShrinker can restore or
        /// scale it.
        /// </summary>
        Vector3 currentLocalPosition;
        float tutoAngle;
        Coroutine secondRunCoroutine;
  
        void Start()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                Destroy(gameObject);
            }

            // The checklist is activated before its scale is cached, so initialSize comes from the
            // live object.
            checklistReference.SetActive(true);

            // Every frame of applyChangesIEnum resets the scale to this value before correcting
            // it.
            initialSize = checklistReference.transform.localScale;
            EventManager.Instance.RegisterListener<GiantEvent>(OnGiantEventBroadcast);
            // currentTeleportWaypoint is still null here, so the equality guard does not skip the
            // first placement. secondRunCoroutine is also still null, so nothing is stopped yet.
            onChangeTeleportWaypoint(ingredientsListPosition[activeTeleportWaypointIndex].teleportWaypoint);

            // Needs a non-empty checklistIngredients, because the recount reads
            // checklistIngredients[index] at the end.
            CheckSessionStatus();
            if (SaveData.IsCodePicked(Levels.Mall))
            {
                // The timer only runs when the Mall code is already picked, and
                // onChangeTeleportWaypoint stops it once the player teleports.
                secondRunCoroutine = StartCoroutine(secondRunWaitForTutorial());
            }
        }

        /// <summary>
        /// Subscriptions are static events, so each one is removed in OnDisable to stop callbacks
        /// reaching a disabled or destroyed manager. A chameleon theft and a behaviour-tree drop
        /// are both treated as a rabbid drop.
        /// </summary>
        void OnEnable()
        {
            IngredientsManager.OnSelectChecklistIngredientsEvent += onSelectChecklistIngredients;
            Ingredient.OnCollectIngredientEvent += collectIngredient;
            Ingredient.OnReleaseIngredientEvent += releaseIngredient;
            Ingredient.OnCollectByRabbidEvent += collectByRabbid;
            Ingredient.OnChameleonStealIngredient += rabbidDrop;
            POI_EatIngredient.OnEatIngredient += eatenByRabbid;
            BTAction_DropIngredient.OnDropIngredient += rabbidDrop;
            itemTeleportGun.OnTeleportToWaypointEvent += onChangeTeleportWaypoint;
            itemWorldShrinker.OnWorldShrinkerEvent += onWorldShrinker;
        }

        void OnDisable()
        {
            IngredientsManager.OnSelectChecklistIngredientsEvent -= onSelectChecklistIngredients;
            Ingredient.OnCollectIngredientEvent -= collectIngredient;
            Ingredient.OnReleaseIngredientEvent -= releaseIngredient;
            Ingredient.OnCollectByRabbidEvent -= collectByRabbid;
            Ingredient.OnChameleonStealIngredient -= rabbidDrop;
            POI_EatIngredient.OnEatIngredient -= eatenByRabbid;
            BTAction_DropIngredient.OnDropIngredient -= rabbidDrop;
            itemTeleportGun.OnTeleportToWaypointEvent -= onChangeTeleportWaypoint;
            itemWorldShrinker.OnWorldShrinkerEvent -= onWorldShrinker;
        }

        /// <summary>
        /// Called after every collection and every eaten ingredient. Once the game status is
        /// victory it does nothing, so the medal and the win jingle are not repeated.
        /// </summary>
        public void CheckSessionStatus()
        {
            if (GameState.Instance.status == GameStatus.victory)
            {
                return;
            }
		
            remainingObjects = 0;
            for (int i = 0; i < checklistIngredients.Count; i++)
            {
                remainingObjects += (checklistIngredients[i].IsCollected || checklistIngredients[i].status == ChecklistIngredientStatus.destroyed) ? 0 : 1;
            }
            // The 5 is the checklist size used throughout this method. With activateRabbidsAfter =
            // 2, the intro fires once when remainingObjects drops to 3, and introActivated keeps
            // it from firing again.
            if(remainingObjects == 5 - GameState.Instance.activateRabbidsAfter && !introActivated)
            {
                introActivated = true;
                GameState.Instance.Intro();
            }

            // Gives the collected count for five items. Example: 1 destroyed and 2 remaining gives
            // 5 - 1 - 2 = 2 collected for CheckActivateRabbid.
            int destroyedIngredientsNumber=checklistIngredients.FindAll(x => x.status == ChecklistIngredientStatus.destroyed).Count;
            GameState.Instance.CheckActivateRabbid(5-destroyedIngredientsNumber-remainingObjects);

            // The medal depends on how many items the player kept. Two or fewer gives bronze, all
            // five gives gold, and three or four gives silver, so one eaten item and four
            // collected earns silver.
            if (remainingObjects == 0)
            {
                List<ChecklistItem> itemsCollected = checklistIngredients.FindAll(x => x.IsCollected && x.status != ChecklistIngredientStatus.destroyed);
                if (itemsCollected.Count <= 2)
                {
                    scores.m_UI_Medal.ShowMedal(UI_ScorePoints.eScoreMedals.ScoreMedalsBronze, true);
                }
                else if (itemsCollected.Count == 5)
                {
                    scores.m_UI_Medal.ShowMedal(UI_ScorePoints.eScoreMedals.ScoreMedalsGold, true);
                }
                else
                {
                    scores.m_UI_Medal.ShowMedal(UI_ScorePoints.eScoreMedals.ScoreMedalsSilver, true);
                }
                GameState.Instance.GameWon();

                AkSoundEngine.PostEvent("Play_Jingle_Mall_Win", scores.gameObject);
            }

            // The item being left is hidden and its dot repainted from its status before the
            // display jumps. If no open item remains, index stays where it was.
            checklistIngredients[index].HideIngredient();
            setDotStatus(index);

            // Find returns the first open item in list order, so the display moves to the earliest
            // uncollected, undestroyed entry.
            ChecklistItem nextToBeCollected = checklistIngredients.Find(x => !x.IsCollected && x.status != ChecklistIngredientStatus.destroyed);
            if (nextToBeCollected != null)
            {
                index = nextToBeCollected.dotIndex;
                nextToBeCollected.ShowIngredient();
                scores.SetCurrentIndex(nextToBeCollected.dotIndex);
            }
        }

        /// <summary>
        /// Moves by one position without skipping collected or destroyed items. setDotStatus
        /// repaints the dot being left before the new current index is set.
        /// </summary>
        public void ScrollLeft()
        {
            if (index > 0)
            {
                checklistIngredients[index].HideIngredient();
                setDotStatus(index);

                index--;
                checklistIngredients[index].ShowIngredient();
                scores.SetCurrentIndex(checklistIngredients[index].dotIndex);
            }
        }

        public void ScrollRight()
        {
            if (index < checklistIngredients.Count - 1)
            {
                checklistIngredients[index].HideIngredient();
                setDotStatus(index);

                index++;
                checklistIngredients[index].ShowIngredient();
                scores.SetCurrentIndex(checklistIngredients[index].dotIndex);
            }
        }

        /// <summary>
        /// Replaces the serialized checklist with one item per selected ingredient, in selection
        /// order, and passes each item its position i. Every ingredient id must have a matching
        /// display object, or an exception stops the build. The list must not be empty, because
        /// item 0 is shown afterwards.
        /// </summary>
        void onSelectChecklistIngredients(List<UIIngredientScriptableObject> _ingredients)
        {
            scores.SetScoreMax(_ingredients.Count, false);
            checklistIngredients = new List<ChecklistItem>();
            for (int i = 0; i < _ingredients.Count; i++)
            {
                ChecklistItem item;

                IdObject displayObject = displayObjects.Find(x => x.ingredientId == _ingredients[i].ingredientId);
                if (displayObject != null)
                {
                    item = new ChecklistItem();
                    item.SetIngredientDetails(_ingredients[i], i, displayObject.objectReference);
                    checklistIngredients.Add(item);
                    item.HideIngredient();
                }
                else
                {
                    throw new Exception("The ingredient with id: " + _ingredients[i].ingredientId + " could not be found in the display items list");
                }
            }

            index = 0;
            checklistIngredients[index].ShowIngredient();
            scores.SetCurrentIndex(checklistIngredients[index].dotIndex);
        }

        /// <summary>
        /// quantity is not read. The item is only collected when its own CanBeCollected allows it,
        /// and then the recount runs.
        /// </summary>
        void collectIngredient(IngredientsIDs _itemId, int quantity = 1)
        {
            if (GameState.Instance.status == GameStatus.victory)
            {
                return;
            }
            ChecklistItem _item = checklistIngredients.Find(x => x.ingredientId == _itemId);
            if (_item != null && _item.CanBeCollected)
            {
                _item.CollectIngredient();
                _item.SetIngredientStatus(ChecklistIngredientStatus.collectedByUser);
                scores.SetSuccessIndex(_item.dotIndex);
                CheckSessionStatus();

                // PlayStoreFirstObjectTutorial sets the flag only when it actually plays. On
                // code-picked runs it returns early, the flag stays false, and this call simply
                // repeats harmlessly.
                if(!PlayedStoredFirstObjectTutorial)
                {
                    PlayStoreFirstObjectTutorial();
                }
            }
        }

        /// <summary>
        /// Returns the item to uncollected and its dot to default without a recount, so
        /// remainingObjects only changes at the next CheckSessionStatus.
        /// </summary>
        void releaseIngredient(IngredientsIDs _itemId, int _quantity = 1)
        {
            if (GameState.Instance.status == GameStatus.victory)
            {
                return;
            }

            ChecklistItem _item = checklistIngredients.Find(x => x.ingredientId == _itemId);
            if (_item != null)
            {
                _item.ReleaseIngredient();
                _item.SetIngredientStatus(ChecklistIngredientStatus.uncollected);
                scores.SetDefaultStatusForIndex(_item.dotIndex);
            }
        }

        void collectByRabbid(IngredientsIDs _itemId)
        {
            if (GameState.Instance.status == GameStatus.victory)
            {
                return;
            }
            ChecklistItem _item = checklistIngredients.Find(x => x.ingredientId == _itemId);
            if (_item != null)
            {
                // The dot blinks as a warning while a rabbid holds the item. rabbidDrop or
                // eatenByRabbid later stop the blink.
                _item.SetIngredientStatus(ChecklistIngredientStatus.catchedByRabbid);
                scores.StartBlinkingIndex(_item.dotIndex, UI_ScorePoints.eBlinkMode.BlinkMode_Warning);
            }
        }

        /// <summary>
        /// Shared by chameleon thefts and behaviour-tree drops. The item becomes uncollected again
        /// and its dot goes back to default.
        /// </summary>
        void rabbidDrop(IngredientsIDs _itemId)
        {
            if (GameState.Instance.status == GameStatus.victory)
            {
                return;
            }
            ChecklistItem _item = checklistIngredients.Find(x => x.ingredientId == _itemId);
            if (_item != null)
            {
                _item.SetIngredientStatus(ChecklistIngredientStatus.uncollected);
                scores.StopBlinkingIndex(_item.dotIndex, true, true);
                scores.SetDefaultStatusForIndex(_item.dotIndex);
            }
        }

        void eatenByRabbid(IngredientsIDs _itemId)
        {
            if (GameState.Instance.status == GameStatus.victory)
            {
                return;
            }

            ChecklistItem _item = checklistIngredients.Find(x => x.ingredientId == _itemId);
            if (_item != null)
            {
                // A destroyed item drops out of both the remaining count and the collected count,
                // so it lowers the possible medal.
                _item.SetIngredientStatus(ChecklistIngredientStatus.destroyed);
                scores.StopBlinkingIndex(_item.dotIndex, false, true);
            }
            // The recount runs even when the id is not on the checklist.
            CheckSessionStatus();
        }

        /// <summary>
        /// catchedByRabbid has no case, so an item held by a rabbid keeps whatever dot state it
        /// already had.
        /// </summary>
        void setDotStatus(int _index)
        {
            switch (checklistIngredients[_index].status)
            {
                case ChecklistIngredientStatus.uncollected:
                    scores.SetDefaultStatusForIndex(checklistIngredients[_index].dotIndex);
                    break;
                case ChecklistIngredientStatus.collectedByUser:
                    scores.SetSuccessIndex(checklistIngredients[_index].dotIndex);
                    break;
                case ChecklistIngredientStatus.destroyed:
                    scores.SetMallErrorIndex(checklistIngredients[_index].dotIndex);
                    break;
            }
        }

        void OnGiantEventBroadcast(GameplayEvent _event)
        {
            // Stops any running rescale first, so two coroutines never write the scale at once.
            // Even a non-giant event cancels the running one.
            if (routine != null)
            {
                StopCoroutine(routine);
            }
            GiantEvent _giantEvent = _event as GiantEvent;
            if (_giantEvent != null)
            {
                routine = StartCoroutine(applyChangesIEnum(_giantEvent));
            }
        }

        void onChangeTeleportWaypoint(GameObject _newWaypoint)
        {
            // In code-picked runs any teleport, even to the same waypoint, cancels the pending
            // second-run hint.
            if(SaveData.IsCodePicked(Levels.Mall)&&secondRunCoroutine!=null)
            {
                StopCoroutine(secondRunCoroutine);
            }

            if (currentTeleportWaypoint == _newWaypoint)
            {
                return;
            }

            // If several entries share the waypoint, the last one wins. If none match, the
            // position is unchanged but the waypoint is still recorded.
            for (int i = 0; i < ingredientsListPosition.Count; i++)
            {
                if (ingredientsListPosition[i].teleportWaypoint == _newWaypoint)
                {
                    checklistReference.transform.localPosition = ingredientsListPosition[i].checklistPosition;
                    currentLocalPosition = ingredientsListPosition[i].checklistPosition;
                }
            }
            currentTeleportWaypoint = _newWaypoint;
        }

        void onWorldShrinker(GiantEvent.shrinkSize _size)
        {
            switch (_size)
            {
                case GiantEvent.shrinkSize.normal:
                    checklistReference.transform.localPosition = currentLocalPosition;
                    break;

                case GiantEvent.shrinkSize.small:
                    checklistReference.transform.localPosition = currentLocalPosition;
                    break;

                case GiantEvent.shrinkSize.giant:
                    // In giant size the stored local position is divided by 8. Normal and small
                    // restore it unchanged.
                    checklistReference.transform.localPosition = currentLocalPosition / 8;
                    break;
            }
        }
        /// <summary>
        /// Runs for about two seconds of frame time and reapplies the scale every frame, so it
        /// follows the parent's scale while that changes.
        /// </summary>
        System.Collections.IEnumerator applyChangesIEnum(GiantEvent _event)
        {
            float time = 0;
            float multiplier = 0;
            while (time < 2f)
            {
                yield return null;
                switch (_event.m_giantSize)
                {
                    case GiantEvent.shrinkSize.small:
                        checklistReference.transform.localScale = initialSize;
                        break;

                    case GiantEvent.shrinkSize.normal:
                        checklistReference.transform.localScale = initialSize;
                        break;

                    case GiantEvent.shrinkSize.giant:
                        checklistReference.transform.localScale = initialSize;
                        // With localScale reset to initialSize, lossyScale.x / initialSize.x
                        // equals the parent chain's x scale. If the parents are at 8x, the
                        // multiplier is 8 and the local scale becomes initialSize / 8, keeping the
                        // world size constant.
                        multiplier = (checklistReference.transform.lossyScale.x / initialSize.x);
                        // Ratios within 1% of 1 are left alone.
                        if (Mathf.Abs(multiplier - 1) > 0.01f)
                        {
                            checklistReference.transform.localScale = initialSize / multiplier;
                        }
                        break;
                }
                time += Time.deltaTime;
            }
        }

        /// <summary>
        /// Waits ingredientPositionHintWaitTime and then plays the direction hint for the shown
        /// item.
        /// </summary>
        System.Collections.IEnumerator waitToProvideDirectionHintIEnum()
        {
            yield return Yielders.Get(ingredientPositionHintWaitTime);
            PlayObjectPositionTutorial();
        }

        System.Collections.IEnumerator secondRunWaitForTutorial()
        {
            yield return Yielders.Get(secondRunTeleportWaitTime);
            PlaySecondRunTeleportTutorial();
        }

        /// <summary>
        /// Skipped on code-picked runs, and the flag is set only when the tutorial actually plays.
        /// </summary>
        public void PlayDiscoverFirstObjectTutorial()
        {
            if (SaveData.IsCodePicked(Levels.Mall))
            {
                return;
            }
            PlayedDiscoverFirstObjectTutorial = true;
            TutorialManager.Instance.PlayTutorial(tutorialID.Tuto_Mall_SYN_94);
        }

        public void PlayStoreFirstObjectTutorial()
        {
            if (SaveData.IsCodePicked(Levels.Mall))
            {
                return;
            }
            PlayedStoredFirstObjectTutorial = true;
            TutorialManager.Instance.PlayTutorial(tutorialID.Tuto_Mall_SYN_95);
        }

        public void PlayObjectPositionTutorial()
        {
            if (SaveData.IsCodePicked(Levels.Mall))
            {
                return;
            }

            // Looks up the spawned ingredient for the shown checklist item. No hint is given
            // unless it is still on its shelf.
            Ingredient _ingredient = MallIngredientsSpawnController.Instance.GetChecklistIngredientWithId(checklistIngredients[index].ingredientId);
            if(!_ingredient.IsOnTheShelf)
            {
                return;
            }
           
            tutoDirection = _ingredient.transform.position - mainCamera.transform.position;
            tutoAngle = Vector3.Angle(mainCamera.transform.forward, tutoDirection);

            // If the ingredient lies within hintForwardAngleOffset degrees of the camera's forward
            // direction, one tutorial plays. Otherwise the side is chosen below.
            if (tutoAngle < hintForwardAngleOffset)
            {
                TutorialManager.Instance.PlayTutorial(tutorialID.Tuto_Mall_GEN_198);
                return;
            }

            tutoRelativePoint = mainCamera.transform.InverseTransformPoint(_ingredient.transform.position);
            // A negative x in camera space means the ingredient is left of the camera. Mathf.Sign
            // returns 1 for 0, so a point dead ahead or behind falls to the else branch.
            if (Mathf.Sign(tutoRelativePoint.x) < 0)
            {
                TutorialManager.Instance.PlayTutorial(tutorialID.Tuto_Mall_GEN_197);
            }
            else
            {
                TutorialManager.Instance.PlayTutorial(tutorialID.Tuto_Mall_GEN_196);
            }
        }

        public void PlaySecondRunTeleportTutorial()
        {
            // Has no code-picked check of its own and relies on secondRunWaitForTutorial being its
            // caller. It plays only while the shown item's ingredient object is inactive in the
            // hierarchy, and at most twice.
            Ingredient _ingredient = MallIngredientsSpawnController.Instance.GetChecklistIngredientWithId(checklistIngredients[index].ingredientId);
            if(!_ingredient.gameObject.activeInHierarchy && secondRunTutorialPlayed<2)
            {
                TutorialManager.Instance.PlayTutorial(tutorialID.Tuto_Mall_GEN_200);
                secondRunTutorialPlayed++;
            }
        }
    }
}
