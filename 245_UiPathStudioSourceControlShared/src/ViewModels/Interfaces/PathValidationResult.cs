namespace UiPath.Studio.SourceControl.Shared.ViewModels.Interfaces
{
    /// <summary>
    /// Exposes information about the path passed to <see cref="IPathValidator.Validate"/>.
    /// </summary>
    public class PathValidationResult : IPathValidationResult
    {
        /// <summary>
        /// Gets or sets the error, if any.
        /// </summary>
        public string Error { get; set; }
        /// <summary>
        /// Gets or sets the path, modified so that it can be converted to a <see cref="System.Uri"/>.
        /// </summary>
        public string FilteredPath { get; set; }
    }
}
