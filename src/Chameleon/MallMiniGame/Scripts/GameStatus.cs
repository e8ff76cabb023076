namespace MallMiniGame
{
    // State of the Mall mini-game (GameState.status, sent by GameState.OnChangeGameStatus)
    public enum GameStatus
    {
        none,
        intro,
        victory,
        hold,
        retrigger
    }
}
