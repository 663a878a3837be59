/*
 * Strategy for copying a project template to a path through an extended file system.
 */
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.Plugin.Workflow.Shared.Project.Templates.Strategies
{
    public interface IProjectTemplateCopyStrategy
    {
        void Copy(IExtendedFileSystem fileSystem, IProjectTemplate temptate, string projectTemplatePath);
    }
}
