// The maps. Lab to Office index the saved level infos (PlayerData.m_levelInfos); Count means none.
public enum Levels
{
	Lab,
	Surgery,
	Stadium,
	Mall,
	BatCave,
	Office,
	/// <summary>
	/// Keep Count last: it marks no level and must follow every real map.
	/// </summary>
	Count
}
