namespace UiPath.Models.NuGetFeed
{
    public enum PackagePublishMethod
    {
        NuGet,
        /// <summary>The package is copied into a folder.</summary>
        Local,
    }
}
