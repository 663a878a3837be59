namespace UiPath.Studio.App.Desktop.Settings
{
    /// <summary>
    /// Whether this is the studio's first run on the machine; clearing it records that the first
    /// run is over (VolatileIsFirstRun follows the clearing at once, IsFirstRun keeps what the
    /// start read).
    /// </summary>
    public interface IFirstRunService
    {
        bool IsFirstRun { get; }

        bool VolatileIsFirstRun { get; }

        void ClearFirstRun();
    }
}
