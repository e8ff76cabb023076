// Stand-in for InControl (namespace InControl): the game only names the namespace in a `using` (MenuItemElbowConfig,
// MenuItemEmulatorSwap), so this placeholder type makes the namespace exist.
namespace InControl
{
	public class InputManager
	{
	}
}
