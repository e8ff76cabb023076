/*
 * Condition that passes when the task's blackboard has an entry under m_key; the info label shows
 * that key.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

[Category( "✫ Blackboard" )]
public class BTCondition_ContainsKey : ConditionTask
{
    public string m_key;

    protected override string info
    {
        get { return "contains " + m_key; }
    }

    protected override bool OnCheck()
    {
        return blackboard.ContainsKey( m_key );
    }
}
