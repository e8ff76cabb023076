namespace Localization
{
	// languages of the strings table, in the order of its columns
	public enum Language
	{
		English,
		French,
		German,
		Spanish,
		Japanese
	}
}
