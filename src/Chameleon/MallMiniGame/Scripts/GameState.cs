using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

namespace MallMiniGame{
    // class pour ajuster le comportement du jeu quand on collectera les ingrédients (en activant les rabbids)
    [Serializable]
    public class ActivateRabbid{
        /// <summary>
        /// Index of the rabbid to activate.
        /// </summary>
        public int rabbidIndex; // lequel des rabbids on active
        /// <summary>
        /// The exact collected-ingredient count at which it activates.
        /// </summary>
        public int ingredientsCollected; // le point à partie duquel on activera de combat ce rabbit
    }

    // controleur pour gérer l'état du jeu en cours
    public class GameState : Singleton<GameState>{
        [SerializeField] public int activateRabbidsAfter;
        // on ajoute toutes les combinaisons possibles selon les différentes visites
        [SerializeField] List<ActivateRabbid> activateRabbidsFirstVisit;
        [SerializeField] List<ActivateRabbid> activateRabbidsSecondVisit;
        List<ActivateRabbid> activateRabbids;
        public static Action<GameStatus> OnChangeGameStatus;
        public static Action<ActivateRabbid> OnActivateRabbid;
        public GameStatus status { get; private set; }

        // confettis debug
        [SerializeField] GameObject confettiRef;
        [SerializeField] List<ParticleSystem> confettis;
        [SerializeField] float confettiActiveTime;

        // les enemies qui bougent pour attraper des ingrédients
        [SerializeField] int rabbidsIngredients;
        // liste d'objets qui ont été capturés par des rabbids
        List<GameObject> ingredientsCatchedByRabbids = new List<GameObject>();


        /// <summary>
        /// activateRabbids points to the inspector list itself, not to a copy. Entries removed
        /// later disappear from that list.
        /// </summary>
        void Start () {
            // déterminer si c'est la première visite dans le minigame
            activateRabbids = !SaveData.IsCodePicked(Levels.Mall) ? activateRabbidsFirstVisit : activateRabbidsSecondVisit;

            // reset state game
            status = GameStatus.none;
        }

        /// <summary>
        /// Only an exact match fires, and only the first match per call. Each entry fires once and
        /// is then removed. A count that is skipped never fires its entry.
        /// </summary>
        public void CheckActivateRabbid(int _ingredientsCollected){ // vérifie si on doit activer un autre rabbit
            if(activateRabbids.Count == 0) return;

            ActivateRabbid foundRabbid = null;
            for(int i = 0; i < activateRabbids.Count; i++){
                if(activateRabbids[i].ingredientsCollected == _ingredientsCollected){
                    foundRabbid = activateRabbids[i];
                    break;
                }
            }

            if(foundRabbid != null){
                OnActivateRabbid.Fire(foundRabbid);
                activateRabbids.Remove(foundRabbid);
            }
        }

        //=================================================
        // states
        public void Intro(){
            status = GameStatus.intro;
            OnChangeGameStatus.Fire(GameStatus.intro);
            Debug.Log("Intro!");
        }

        public void GameWon(){
            status = GameStatus.victory;
            OnChangeGameStatus.Fire(GameStatus.victory);

            activateConfettis();

            Debug.Log("Game Won!");
        }

        public void GameOnHold(){
            status = GameStatus.hold;
            OnChangeGameStatus.Fire(GameStatus.hold);
            Debug.Log("Game Lose!");
        }

        public void RetriggerGame(){
            status = GameStatus.retrigger;
            OnChangeGameStatus.Fire(GameStatus.retrigger);
            Debug.Log("Retrigger Game!");
        }

        // permet de gérer quand les rabbids collectent leurs ingrédients
        public void RabbidCollectsIngredient(GameObject _ingredient){
            // The same ingredient is counted once. Hold is entered only when the count reaches
            // exactly 5 on an add.
            if(!ingredientsCatchedByRabbids.Contains(_ingredient)){
                ingredientsCatchedByRabbids.Add(_ingredient);
                if(ingredientsCatchedByRabbids.Count == 5){
                    GameOnHold();
                }
            }
            // Mirrors the list size in the inspector field.
            rabbidsIngredients = ingredientsCatchedByRabbids.Count;
        }

        public void RabbidDropsIngredient(GameObject _ingredient){
            if(ingredientsCatchedByRabbids.Contains(_ingredient)){
                ingredientsCatchedByRabbids.Remove(_ingredient);
                // Dropping an unknown ingredient does nothing. Retrigger happens only from hold,
                // and after any valid drop.
                if(status == GameStatus.hold){
                    RetriggerGame();
                }
            }
            rabbidsIngredients = ingredientsCatchedByRabbids.Count;
        }

        //===========================
        // for debug, active confettis for some time
        void activateConfettis(){
            confettiRef.SetActive(true);
            StartCoroutine(confettiLifeTimeIEnum());
        }

        /// <summary>
        /// After confettiActiveTime the systems stop emitting. confettiRef stays active.
        /// </summary>
        IEnumerator confettiLifeTimeIEnum(){
            yield return Yielders.Get(confettiActiveTime);
            for(int i = 0; i < confettis.Count; i++){
                confettis[i].Stop();
            }
        }
    }
}
