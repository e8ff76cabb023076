/*
 * Behavior-tree action that makes a rabbid let go of what it carries. It first clears the eat,
 * steal and target blackboard entries. Only while a Mall instance exists, it stops the laughing
 * walk and launches a carried Ingredient with zero values. It then records this NPC on that
 * ingredient, raises OnDropIngredient with the ingredient id and reports the drop to GameState
 * before detaching the object. The action ends in the same call either way.
 */
using MallMiniGame;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using System;
using UnityEngine;

[Category("Rabbid")]
public class BTAction_DropIngredient : ActionTask
{
    private NPC_Controller npcController;
    private GameObject carriedObject;
    private MallMiniGame.Ingredient ingredient;

    public static Action<MallMiniGame.IngredientsIDs> OnDropIngredient;

    protected override void OnExecute()
    {
        blackboard.SetValue("EatIngredient", false);
        blackboard.SetValue("StealIngredient", false);
        // Cleared before the Mall check, so the flags reset even when no mall game is running.
        blackboard.SetValue("TargetObject", null);

        if (MallMiniGame.Mall.Instance != null)
        {
            DropIngredient();
        }
        EndAction();
    }

    private void DropIngredient()
    {
        npcController = blackboard.GetValue<NPC_Controller>("Controller");
        npcController.m_animator.SetBool(npcController.m_animConfig.PARAM_WalkLaugh, false);
        carriedObject = blackboard.GetValue<GameObject>("CarriedObject");
        if (carriedObject != null)
        {
            if (carriedObject.HasComponent(out ingredient))
            {
                ingredient.Shoot(Vector3.zero, 0, 0);
                ingredient.AddHitedRabbid(npcController);
                OnDropIngredient.Fire(ingredient.details.ingredientId);

                if (MallMiniGame.GameState.Instance != null)
                {
                    MallMiniGame.GameState.Instance.RabbidDropsIngredient(carriedObject);
                }
            }
            // Runs for any carried object, ingredient or not, so the controller is emptied in
            // every case where something was held.
            npcController.RemoveCarriedObject();
        }
    }
}
