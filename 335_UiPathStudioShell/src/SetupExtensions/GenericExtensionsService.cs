namespace UiPath.Studio.Shell.SetupExtensions
{
    /// <summary>
    /// The other extensions that setup installs. The update check registers it; none of the sources
    /// calls a member of it, so it has none.
    /// </summary>
    public interface IGenericExtensionsService
    {
    }

    /// <inheritdoc cref="IGenericExtensionsService"/>
    public sealed class GenericExtensionsService : IGenericExtensionsService
    {
    }
}
