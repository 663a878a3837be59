namespace UiPath.Project.ProjectData.Metadata
{
    /// <summary>A project file's metadata that names the data variation file feeding it (test cases and their templates).</summary>
    public interface IHasDataVariation
    {
        string DataVariationFilePath { get; }
    }
}
