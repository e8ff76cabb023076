/*
 * Gives NodeCanvas tasks extension methods that return NPC_PerfManager's shared delta time and
 * frame division; the task argument itself is never read.
 */
using UnityEngine;
using Expansion.Serialisation;
using UnityEngine.UI;
using NodeCanvas.Framework.Internal;
using NodeCanvas.Framework;

public static class ClassExtensions
{
    public static float GetBTDeltaTime<T>(this T _task) where T : Task
    {
        return NPC_PerfManager.GetBTDeltaTime();
    }
    
    public static int GetFrameDivision<T>(this T _task) where T : Task
    {
        return NPC_PerfManager.GetFrameDivision();
    }
}
