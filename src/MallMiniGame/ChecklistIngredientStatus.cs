namespace MallMiniGame
{
    // Where a shopping-list ingredient is: still to get, in the player's cart, held by a rabbid, or eaten
    public enum ChecklistIngredientStatus
    {
        uncollected,
        collectedByUser,
        catchedByRabbid,
        /// <summary>
        /// Eaten items never count as remaining, so the session can end with some of them.
        /// </summary>
        destroyed
    }
}
