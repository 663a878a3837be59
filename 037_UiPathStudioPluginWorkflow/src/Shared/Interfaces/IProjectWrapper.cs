using System.Collections.Generic;
using UiPath.Project;
using UiPath.Project.ProjectData;

namespace UiPath.Studio.Plugin.Workflow.Shared.Interfaces
{
    /// <summary>
    /// Project properties that can be read without the full model.
    /// </summary>
    public interface IProjectWrapper
    {
        string ProjectPath { get; }
        OutputType OutputType { get; }
        ProjectProfile ProjectProfile { get; }
        ExpressionLanguage ExpressionLanguage { get; }
        bool ModernBehavior { get; }
        IReadOnlyCollection<ParentDependency> Dependencies { get; }
    }
}
