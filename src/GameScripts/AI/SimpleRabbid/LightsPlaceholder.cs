namespace Lights
{
	// NPC_Controller names this namespace in a using directive but takes nothing from it;
	// this type only makes the namespace exist.
	internal static class LightsPlaceholder
	{
	}
}
