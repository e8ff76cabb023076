/*
 * First-visit roaming point, identical to POI_MallRoaming apart from type.
 */
using UnityEngine;

namespace MallMiniGame
{
	public class POI_MallRoamingFirstVisit : POI_MallRoaming
	{
	}
}
