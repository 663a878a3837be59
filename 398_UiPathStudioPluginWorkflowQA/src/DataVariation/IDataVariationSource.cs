namespace UiPath.Studio.Plugin.Workflow.QA.DataVariation
{
    /// <summary>
    /// The possible formats of a test case data variation file.
    /// </summary>
    public enum DataVariationFileFormat
    {
        /// <summary>
        /// Values are named by file kind; keep them stable wherever the format is stored.
        /// </summary>
        Json,
        Excel
    }

    /// <summary>
    /// Gets the path, the format and the content of a test case data variation file.
    /// </summary>
    public interface IDataVariationSource
    {
        /// <summary>
        /// Gets the data variation file path.
        /// </summary>
        string FilePath {  get; }

        /// <summary>
        /// Gets the data variation file format.
        /// </summary>
        DataVariationFileFormat FileFormat { get; }

        /// <summary>
        /// Gets the preferred file name without extension to be used as default.
        /// </summary>
        /// <returns>The preferred file name without extension.</returns>
        string GetPreferredExportFileName();

        /// <summary>
        /// Gets the exported file content used in case the file must be saved on another location.
        /// </summary>
        /// <returns>The exported file content.</returns>
        string GetExportedContent();
    }
}
