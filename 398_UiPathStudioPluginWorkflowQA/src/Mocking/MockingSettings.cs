/*
 * Defines the mock settings data: a list of entries, each pairing a mock file path with a source
 * workflow path.
 */
using System.Collections.Generic;
using UiPath.Studio.Plugin.Workflow.QA.Mocking.Project;

namespace UiPath.Studio.Plugin.Workflow.QA.Mocking
{
    class MockingSettings
    {
        public List<MockInfo> MockedWorkflows { get; set; }



    }

    class MockInfo
    {
        public string MockFilePath { get; set; }
        public string SourceWorkflowPath { get; set; }

        /// <summary>
        /// The second argument becomes SourceWorkflowPath, so pass the source workflow's path
        /// there.
        /// </summary>
        public MockInfo(string mockFilePath, string mockedFilePath)
        {
            MockFilePath = mockFilePath;
            SourceWorkflowPath = mockedFilePath;
        }

    }
}
