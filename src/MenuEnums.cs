/// <summary>
/// Stars shown beside the player's level icon.
/// </summary>
public enum LevelState
{
    OneStar,
    TwoStar,
    ThreeStar,
}

/// <summary>
/// The menu shown over the round.
/// </summary>
public enum MenuSwitch
{
    None,
    DeathMenu,
    ReadyMenu,
    AlarmMenu,
    GameOverMenu,
    WinnerEffect,
}

/// <summary>
/// The warehouse's categories.
/// </summary>
public enum GameAssetState
{
    Building,
    Car,
    Plant,
    People,
}

/// <summary>
/// The message box button that was pressed.
/// </summary>
public enum MessageBoxResult
{
    Yes,
    No,
    OK,
}
