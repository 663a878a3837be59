using UiPath.Studio.Contracts.Interfaces;
using UiPath.Studio.Plugin.Workflow.Contracts.DataVariation.Models;
using UiPath.Project.ProjectData.Metadata;

namespace UiPath.Studio.Plugin.TestExplorer.FileTree.Models;

public interface ITestExplorerNode : ITreeModel<ITestExplorerNode>
{
    TestExplorerNodeType NodeType { get; }
    /// <summary>
    /// The name shown in the tree; a coded test case generated from the node takes it as its file name.
    /// </summary>
    string Name { get; }
    /// <summary>
    /// Settable, so Identifier derived from it may change after assignment.
    /// </summary>
    string Path { get; set; }
    string FullName { get; }

    string DataVariationPath { get; set; }
    DataVariationType DataVariationType { get; set; }
    TestExplorerNodeDisplayPriority DisplayPriority { get; }

    TestExplorerNodeIdentifier Identifier { get; }

    EditingStatus EditingStatus { get; set; }
    /// <summary>
    /// Meaningful for ManualTestCase nodes; other node types may leave it unset.
    /// </summary>
    TestCaseManualInfo ManualTestCaseInfo { get; set; }
}
