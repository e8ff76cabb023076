/*
 * Sets the blackboard look-at target to the main camera and succeeds immediately.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

[Category("Rabbid")]
public class BTAction_LookPlayer : ActionTask {

    protected override void OnExecute()
    {
        blackboard.SetValue("LookAtTarget", Camera.main.transform);
        EndAction(true);
    }
}
