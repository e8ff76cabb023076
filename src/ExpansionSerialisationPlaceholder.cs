namespace Expansion.Serialisation
{
	// AIUtils and ClassExtensions name this namespace in a using directive but take nothing from it;
	// this type only makes the namespace exist.
	internal static class ExpansionSerialisationPlaceholder
	{
	}
}
