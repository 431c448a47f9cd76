/// <summary>
/// Top-level game states, numbered 0-4 in order from GS_NONE to GS_GAMEPLAY.
/// </summary>
public enum GameState
{
    GS_NONE,
    GS_GDPR,
    GS_SPLASH_SCREEN,
    GS_MAIN_MENU,
    GS_GAMEPLAY,
}
