/*
 * Copies a template folder to its destination, skipping any file named project.json and any
 * directory named .local, then clears the read-only attribute on everything under the destination
 * so the copied files can be written. The filters are virtual so derived strategies can change
 * what is skipped.
 */
using System.IO;
using System.IO.Abstractions;
using UiPath.Studio.App.Desktop.Utilities;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Shared;

namespace UiPath.Studio.Plugin.Workflow.Shared.Project.Templates.Strategies
{
    public class ProjectTemplateCopyStrategy : IProjectTemplateCopyStrategy
    {
        public void Copy(IExtendedFileSystem fileSystem, IProjectTemplate temptate, string templatePath)
        {
            fileSystem.DirectoryCopy(templatePath, temptate.Destination, IsDirectoryFiltered, IsFileFiltered);
            fileSystem.DirectoryInfo.FromDirectoryName(temptate.Destination).ClearFlagRecursively(FileAttributes.ReadOnly);
        }

        public virtual bool IsFileFiltered(FileInfoBase fileInfo)
        {
            // The comparison is case-sensitive and on the name only, so "Project.json" would still
            // be copied.
            return fileInfo.Name == "project.json";
        }

        public virtual bool IsDirectoryFiltered(DirectoryInfoBase directoryInfo)
        {
            return directoryInfo.Name == ".local";
        }

    }
}
