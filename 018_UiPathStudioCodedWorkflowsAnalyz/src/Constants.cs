using System.IO;

namespace UiPath.Studio.CodedWorkflows.Analyzer;

internal static class Constants
{
    /// <summary>
    /// The folder where the editor saves the source of metadata symbols; its files are opened as
    /// miscellaneous documents.
    /// </summary>
    public static readonly string OmnisharpSourceSymbols = Path.Combine(Path.GetTempPath(), "OmnisharpSourceSymbols");
}
