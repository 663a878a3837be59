using System;

namespace UiPath.Project.ProjectData.Metadata
{
    /// <summary>
    /// What the project file keeps about a test case: its id, its editing state and the data
    /// variation file that feeds it.
    /// </summary>
    public class TestCaseFileInfo : ProjectFileInfo, IHasDataVariation
    {
        public TestCaseFileInfo()
        {
        }

        public TestCaseFileInfo(string fileName, string dataVariationFilePath = null)
        {
            FileName = fileName;
            DataVariationFilePath = dataVariationFilePath;
        }

        public Guid TestCaseId { get; set; } = Guid.NewGuid();

        public EditingStatus EditingStatus { get; set; }

        public string DataVariationFilePath { get; set; }
    }
}
