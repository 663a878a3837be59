namespace UiPath.PackageExplorer.Core.Models.Interfaces
{
    public interface ISearchVersionsInfo
    {
        /// <summary>
        /// Typed as IFeedCore, so a search needs no name, source or credential.
        /// </summary>
        IFeedCore Feed { get; }

        string PackageId { get; }

        bool IsPrereleaseIncluded { get; }

        /// <summary>The framework the versions must suit; null for any.</summary>
        UiPath.Shared.TargetFramework? TargetFramework { get; }
    }
}
