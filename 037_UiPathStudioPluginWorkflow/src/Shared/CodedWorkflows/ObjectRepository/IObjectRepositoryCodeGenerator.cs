/*
 * Generator set up with a project name and a path that may be null; results arrive through a
 * string callback rather than a returned task.
 */
using JetBrains.Annotations;

namespace UiPath.Studio.Plugin.Workflow.Shared.CodedWorkflows.ObjectRepository;

public interface IObjectRepositoryCodeGenerator
{
    void InitializeWith(string projectName, [CanBeNull] string codedWorkflowPath);
    void GenerateAndMergeAsync(Action<string> callback);
    string CodedWorkflowPath { get; }
}
