namespace UiPath.Studio.Contracts.Configuration
{
    /// <summary>
    /// Folders of the installed product.
    /// </summary>
    public interface IPathConstants
    {
        /// <summary>
        /// The folder of the packages deployed with the product.
        /// </summary>
        string LocalPackagesFolder { get; }

        /// <summary>
        /// The folder that new projects are created in unless the user picks another.
        /// </summary>
        string DefaultProjectFolder { get; }

        /// <summary>
        /// The folder where the entitlements granted to the user are cached between runs.
        /// </summary>
        string EntitlementsStorageFolder { get; }

        /// <summary>The folder that holds the project templates.</summary>
        string ProjectTemplatesFolder { get; }

        /// <summary>The product's folder in the user's local application data.</summary>
        string ProductFolder { get; }
    }
}
