/*
 * Names the UI screens and overlays the game can switch between.
 */
namespace Assets.Scripts.UI
{
    public enum GuiState
    {
        Gameplay,
        StartMenu,
        Gameover,
        Store,
        DailyPrize,
        Tutorial,
        Settings,
        AskAboutNotification,
        ShareDistanceRecord,
        Pause,
        ShareProgress
    }
}
