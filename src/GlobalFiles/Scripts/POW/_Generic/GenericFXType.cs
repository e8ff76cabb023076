namespace MallMiniGame
{
	// Pooled generic FX (GenericFXController); the name (ToString) is the PoolManager id
	public enum GenericFXType
	{
		IngredientSmoke,
		SodaExplosion,
		WatermelonExplosion
	}
}
