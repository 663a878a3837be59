/*
 * Export switch, off by default, with a source folder path.
 */
namespace UiPath.Semantic.Activities.Models;

internal class ExportSettings
{
    public bool Enabled { get; set; }

    public string SourceFolderPath { get; set; }
}
