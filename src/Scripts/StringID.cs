namespace Localization
{
	// ids of the lines of Resources/Data/Localization/Strings; the value is the number of the id
	public enum StringID
	{
		ID_69 = 69,
		ID_75 = 75,
		ID_76 = 76,
		ID_77 = 77,
		ID_78 = 78,
		ID_79 = 79
	}
}
