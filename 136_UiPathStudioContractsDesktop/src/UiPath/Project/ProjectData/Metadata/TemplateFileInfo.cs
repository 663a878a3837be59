namespace UiPath.Project.ProjectData.Metadata
{
    /// <summary>What the project file keeps about a workflow template of the project.</summary>
    public class TemplateFileInfo : ProjectFileInfo
    {
    }

    /// <summary>A test case template, with the data variation file that feeds the test cases made from it.</summary>
    public class TestCaseTemplateFileInfo : TemplateFileInfo, IHasDataVariation
    {
        public string DataVariationFilePath { get; set; }
    }

    /// <summary>An execution template: the workflow that wraps the runs of the project's workflows.</summary>
    public class ExecutionTemplateFileInfo : TemplateFileInfo
    {
    }
}
