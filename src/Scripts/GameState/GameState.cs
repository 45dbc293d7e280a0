/// <summary>
/// Defines HUD result categories and the game states, running from init through playing to result.
/// </summary>
public enum HUDCategory
{
    HUDCategoryWaiting,
    HUDCategorySuccess,
    HUDCategoryFail
};

public enum GameState
{
    GameStateInit,
    GameStateWaiting,
    GameStateReadying,
    GameStatePlaying,
    GameStateVictory,
    GameStateResult
};
