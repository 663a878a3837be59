namespace UiPath.Studio.Shell.Update
{
    /// <summary>
    /// The channel that updates come from, kept in the shell's settings, and the address of its
    /// releases; updates run only where the installer's Update.exe is beside the application.
    /// </summary>
    public interface IUpdateInfoService
    {
        event EventHandler UpdateChannelChanged;

        UpdateChannel UpdateChannel { get; set; }

        bool IsAutoUpdateEnabled { get; }

        string GetUpdateUrl();
    }

    public enum UpdateChannel
    {
        Stable,
        Preview,
        Test,
        Beta,
    }
}
