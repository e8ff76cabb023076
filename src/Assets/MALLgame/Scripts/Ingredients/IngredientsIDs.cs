namespace MallMiniGame
{
    // Kinds of shelf ingredient; the name (ToString) is also the PoolManager id of the ingredient and of its projectile
    public enum IngredientsIDs
    {
        CornCub,
        HotPepper,
        SodaCan,
        Watermelon
    }
}
