/*
 * Record pairing a manual test case's name, id, key and project id.
 */
namespace UiPath.Studio.Plugin.TestExplorer.FileTree.Models;

public record TestCaseManualInfo(string Name, string Id, string Key, string ProjectId);
