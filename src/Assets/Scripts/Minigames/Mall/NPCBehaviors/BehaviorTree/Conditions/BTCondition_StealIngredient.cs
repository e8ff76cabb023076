/*
 * Two behaviour-tree conditions decide whether an NPC should aim a new steal: one at the
 * ingredient from GetIngredientFromStanag, the other at the one from GetIngredientFromChameleon.
 * Each returns true only while its flag is set, the game has not ended, nothing is carried, an
 * ingredient exists and TargetObject is not already that ingredient. The early exits clear the
 * flag so a cancelled steal does not fire again, and the first condition also writes the shared
 * BTAction_Mall slot.
 */
using MallMiniGame;
using NodeCanvas.BehaviourTrees;
using NodeCanvas.Framework;
using UnityEngine;

[ParadoxNotion.Design.Category("Rabbid")]
public class BTCondition_StealIngredient : ConditionTask
{
    Transform targetObject;
    Ingredient ingredientFromStanag;
    Ingredient targetIngredient;

    protected override string info { get { return "Steal Ingredient From Stanag"; } }

    protected override bool OnCheck()
    {
        if (!blackboard.GetValue<bool>("StealIngredient"))
            return false;

        if (Mall.Instance.gameEnd)
        {
            blackboard.SetValue("TargetObject", null);
            blackboard.SetValue("StealIngredient", false);
            return false;
        }

        if (blackboard.GetValue<GameObject>("CarriedObject") != null)
        {
            blackboard.SetValue("StealIngredient", false);

            return false;
        }

        ingredientFromStanag = Mall.Instance.GetIngredientFromStanag();

        // With no ingredient left, the shared slot is released so any NPC's roaming tick can start
        // a new countdown.
        if (ingredientFromStanag == null)
        {
            BTAction_Mall.npcControllerStealIngredient = null;
            blackboard.SetValue("StealIngredient", false);

            return false;
        }

        targetObject = blackboard.GetValue<Transform>("TargetObject");

        targetIngredient = targetObject != null ? targetObject.GetComponent<Ingredient>() : null;

        // An empty or stale target means the action must run to aim at the current ingredient.
        // This NPC also takes the shared slot, which makes any other NPC's countdown exit at its
        // next frame.
        if(targetIngredient != ingredientFromStanag)
        {
            BTAction_Mall.npcControllerStealIngredient = blackboard.GetValue<NPC_Controller>("Controller");
            return true;
        }

        // Returns false once TargetObject already points at the current ingredient, leaving the
        // flag set.
        return false;
    }
}

[ParadoxNotion.Design.Category("Rabbid")]
public class BTCondition_StealIngredientChameleon : ConditionTask
{
    Transform targetObject;
    Ingredient ingredientFromChameleon;

    protected override string info { get { return "Steal Ingredient From Chameleon"; } }

    protected override bool OnCheck()
    {
        if (!blackboard.GetValue<bool>("StealIngredientChameleon"))
            return false;

        if (Mall.Instance.gameEnd)
        {
            blackboard.SetValue("TargetObject", null);
            blackboard.SetValue("StealIngredientChameleon", false);
            return false;
        }

        if (blackboard.GetValue<GameObject>("CarriedObject") != null)
        {
            blackboard.SetValue("StealIngredientChameleon", false);
            return false;
        }

        ingredientFromChameleon = Mall.Instance.GetIngredientFromChameleon();

        // Unlike the first condition, this path also clears TargetObject.
        if (ingredientFromChameleon == null)
        {
            BTAction_Mall.npcControllerStealIngredient = null;
            blackboard.SetValue("TargetObject", null);
            blackboard.SetValue("StealIngredientChameleon", false);

            return false;
        }

        targetObject = blackboard.GetValue<Transform>("TargetObject");

        // This condition never claims the shared slot.
        if(targetObject == null || targetObject.GetComponent<Ingredient>() != ingredientFromChameleon)
            return true;

        return false;
    }
}
