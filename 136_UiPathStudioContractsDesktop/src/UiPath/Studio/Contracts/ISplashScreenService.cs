namespace UiPath.Studio.Contracts
{
    /// <summary>The studio's splash screen, hidden while a dialog shows before the main window.</summary>
    public interface ISplashScreenService
    {
        void Show();

        void Hide();

        bool IsVisible { get; }
    }
}
