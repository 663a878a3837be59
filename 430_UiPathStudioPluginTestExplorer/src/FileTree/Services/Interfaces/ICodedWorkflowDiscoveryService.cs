/*
 * Contract for listing coded workflow files, optionally as relative paths, and for mapping test
 * cases to the coded workflows they invoke.
 */
using System.Collections.Generic;

namespace UiPath.Studio.Plugin.TestExplorer.FileTree.Services.Interfaces;
internal interface ICodedWorkflowDiscoveryService
{
    Dictionary<string, HashSet<string>> GetInvokedCodedWorkflowsByTestCase(IReadOnlyCollection<string> queriedFiles = null);

    IEnumerable<string> GetAllCodedWorkflowFiles(bool asRelativePath = false);
}
