namespace UiPath.Studio.Contracts.Utils
{
    /// <summary>
    /// Opens the studio's web pages; the host implements it.
    /// </summary>
    public interface IUrlService
    {
        /// <summary>
        /// Opens a documentation page: a full address, or a format that the host fills with its
        /// documentation site.
        /// </summary>
        void OpenDocumentation(string url);

        /// <summary>The full address of a documentation page given by its path.</summary>
        string GetHelpUrl(string path);

        void OpenUrl(string url);

        /// <summary>Where the studio's help pages lie, relative to the help address (a path that <see cref="GetHelpUrl"/> completes).</summary>
        string StudioHelpUrlFormat { get; }
    }
}
