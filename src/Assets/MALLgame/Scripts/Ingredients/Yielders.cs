namespace Vallara.Data.Utilities
{
	// The mall's name for the shared Yielders (Ingredient.cs: using Yield = Vallara.Data.Utilities.Yielders).
	public static class Yielders
	{
		public static UnityEngine.WaitForSeconds Get(float _seconds)
		{
			return global::Yielders.Get(_seconds);
		}
	}
}
