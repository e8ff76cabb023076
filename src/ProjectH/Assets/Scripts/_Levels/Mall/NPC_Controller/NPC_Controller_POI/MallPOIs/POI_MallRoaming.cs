/*
 * Roaming point that behaves exactly like POI_Mall and differs only by type.
 */
using UnityEngine;

namespace MallMiniGame
{
    public class POI_MallRoaming : POI_Mall
    {
    }
}
