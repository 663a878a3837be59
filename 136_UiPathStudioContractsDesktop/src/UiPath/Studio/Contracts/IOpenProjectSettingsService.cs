namespace UiPath.Studio.Contracts
{
    /// <summary>Opens the open project's settings (the shell implements it).</summary>
    public interface IOpenProjectSettingsService
    {
        ICommandBase OpenProjectSettingsCommand { get; }
    }
}
