namespace UiPath.Studio.BrowserPlatform
{
    /// <summary>
    /// The browser environment (runtime and profile folder) that a control initializes against; each
    /// vendor's control accepts only its own kind.
    /// </summary>
    public interface IBrowserEnvironment
    {
    }

    public interface IBrowserEnvironmentFactory
    {
        /// <param name="userDataFolder">the folder that holds the browser's profile state.</param>
        /// <param name="options">null keeps the vendor's defaults.</param>
        Task<IBrowserEnvironment> CreateAsync(string userDataFolder, BrowserEnvironmentOptions? options = null);
    }

    /// <summary>Creates controls of one vendor, with the environment factory that goes with them.</summary>
    public interface IBrowserControlFactory
    {
        IBrowserControl Create();

        IBrowserEnvironmentFactory EnvironmentFactory { get; }
    }
}
