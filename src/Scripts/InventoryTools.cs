// The tools of the hand. ToolRemote to ToolShrinker index the saved tool infos (PlayerData.m_toolInfos);
// T_default is the bare hand.
public enum InventoryTools
{
	ToolRemote,
	ToolSuckerGun,
	ToolChameleon,
	ToolTeleporter,
	ToolShrinker,
	T_default
}
