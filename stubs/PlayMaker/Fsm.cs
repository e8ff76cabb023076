// Stand-in for PlayMaker (namespace HutongGames.PlayMaker): the game only names the namespace in a `using`
// (NPC_AnimReferences and six behaviour-tree tasks), so this placeholder type makes the namespace exist.
namespace HutongGames.PlayMaker
{
	public class Fsm
	{
	}
}
