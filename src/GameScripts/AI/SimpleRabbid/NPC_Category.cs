// Kind of rabbid; a point of interest with a category only takes rabbids of that category (NONE takes all).
public enum NPC_Category
{
	/// <summary>
	/// NONE is 0, the value an unset serialized field starts with.
	/// </summary>
	NONE = 0,
	Category1,
	Category2,
	Category3,
	RabbidCode
}
