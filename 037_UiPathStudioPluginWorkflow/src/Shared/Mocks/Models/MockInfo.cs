/*
 * Shapes of the mock configuration JSON: a settings object that lists mocked workflows, each
 * pairing a mock file path with the path of its source workflow.
 */
using System.Collections.Generic;

namespace UiPath.Studio.Plugin.Workflow.Shared.Mocks.Models
{
    public class MockingSettings
    {
        public List<MockInfo> MockedWorkflows { get; set; }
    }

    public class MockInfo
    {
        public string MockFilePath { get; set; }

        public string SourceWorkflowPath { get; set; }

        /// <summary>
        /// The second argument becomes SourceWorkflowPath.
        /// </summary>
        public MockInfo(string mockFilePath, string mockedFilePath)
        {
            MockFilePath = mockFilePath;
            SourceWorkflowPath = mockedFilePath;
        }
    }
}
