/*
 * Describes a project migration: the source project, the new path, display name and description,
 * the dependencies to add, and whether to overwrite the initial project.
 */
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Packaging;

namespace UiPath.Studio.Plugin.Workflow.Wizards.ImportWorkflow.Models
{
    public interface IMigratedProject
    {
        IProject OriginalProject { get; }
        string NewPath { get; }
        string NewDisplayName { get; }
        string NewDescription { get; }
        ProjectPackage[] AddedDependencies { get; }
        bool OverwriteInitialProject { get; }
    }
}
