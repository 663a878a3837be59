namespace UiPath.PackageExplorer.Core.Models.Interfaces
{
    /// <summary>
    /// What every feed is, before it has a name, a source or a credential.
    /// </summary>
    public interface IFeedCore
    {
    }
}
