namespace UiPath.ClipboardAI.Services.Contracts;

/// <summary>
/// Provides functionality to export portions of a UiPath project to a specified destination.
/// </summary>
internal interface IExportProjectService
{
    /// <summary>
    /// Exports the current project to the specified destination.
    /// </summary>
    /// <param name="destinationPath">The full path where the project will be exported to.</param>
    Task ExportAsync(string destinationPath);

    /// <summary>
    /// Returns a value that indicates whether the current context has a valid project to export.
    /// </summary>
    bool CanExport { get; }
}
