namespace UiPath.Studio.Shell.SetupExtensions
{
    /// <summary>
    /// The browser and remote-desktop extensions' setup program (its replies are <see cref="DriverResponse"/>).
    /// The update check registers it; none of the sources calls a member of it, so it has none.
    /// </summary>
    public interface ISetupExtensionsService
    {
    }

    /// <inheritdoc cref="ISetupExtensionsService"/>
    public sealed class SetupExtensionsService : ISetupExtensionsService
    {
    }
}
