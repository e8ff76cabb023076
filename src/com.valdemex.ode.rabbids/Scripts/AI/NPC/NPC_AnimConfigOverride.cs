/*
 * Empty ScriptableObject asset type, creatable from the Utils menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NPC_AnimConfigOverride", menuName = "Utils/NPC_AnimConfigOverride")]
public class NPC_AnimConfigOverride : ScriptableObject
{
}
