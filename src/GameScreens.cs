/// <summary>
/// Every screen of the game.
/// </summary>
public enum GameScreens
{
    None,
    MainMenu,
    InGame,
    Shop,
    Settings,
    MapSelection,
    OilSelection,
    FreeGift,
    Result,
    Reload
}
