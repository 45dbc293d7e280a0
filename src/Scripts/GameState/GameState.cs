public enum HUDCategory
{
    HUDCategoryWaiting,
    HUDCategorySuccess,
    HUDCategoryFail
};

public enum GameState
{
    GameStateWaiting,
    GameStateReadying,
    GameStatePlaying,
    GameStateVictory,
    GameStateResult
};
