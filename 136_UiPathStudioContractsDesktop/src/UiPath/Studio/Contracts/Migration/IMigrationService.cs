namespace UiPath.Studio.Contracts.Migration
{
    /// <summary>
    /// Moves the settings of an earlier version into the current locations.
    /// </summary>
    public interface IMigrationService
    {
        void Migrate();
    }
}
