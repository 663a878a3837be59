namespace UiPath.PackageExplorer.Core.Models
{
    /// <summary>
    /// The packages a search found, or the error that stopped it in the named feed.
    /// </summary>
    public sealed class PackagesSearchResult
    {
        public static PackagesSearchResult Empty { get; } = new PackagesSearchResult(new List<IPackageInfo>());

        public PackagesSearchResult(IReadOnlyList<IPackageInfo> packages)
        {
            Packages = packages;
        }

        public PackagesSearchResult(Exception error, string feedName)
        {
            Packages = new List<IPackageInfo>();
            Error = error;
            FeedName = feedName;
        }

        public IReadOnlyList<IPackageInfo> Packages { get; }

        public Exception Error { get; }

        public string FeedName { get; }

        public bool HasError => Error != null;

        public string ErrorMessage => Error?.Message;
    }
}
