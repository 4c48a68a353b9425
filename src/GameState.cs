/// <summary>
/// Which screen GameController shows: the title, the green stage (Gameplay) or the icy stage.
/// </summary>
public enum GameState
{
    Menu,
    Gameplay,
    IceLand
}
