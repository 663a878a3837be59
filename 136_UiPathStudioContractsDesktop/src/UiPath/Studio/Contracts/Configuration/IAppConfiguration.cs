namespace UiPath.Studio.Contracts.Configuration
{
    /// <summary>The application's own configuration (its config file's settings).</summary>
    public interface IAppConfiguration
    {
    }
}
