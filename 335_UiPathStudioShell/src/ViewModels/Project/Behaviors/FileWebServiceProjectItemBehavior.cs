/*
 * File behavior for web service project items that takes over FileProjectItemBehavior unchanged,
 * with one difference: its protected CanRename override always returns false, so the base
 * behavior's rename check never allows renaming these items.
 */
using System;
using UiPath.Studio.App.Desktop.ProjectItems.Interfaces;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.App.Validation;

namespace UiPath.Studio.Shell.ViewModels.Project.Behaviors
{
    internal class FileWebServiceProjectItemBehavior : FileProjectItemBehavior, IFileWebServiceProjectItemBehavior
    {
        public FileWebServiceProjectItemBehavior(NewFileValidationRules newFileValidation, IDocumentService documentService, Func<IProjectUIService> projectUiService, FileSystemProjectItemBehaviorServices services)
            : base(newFileValidation, documentService, projectUiService, services)
        {
        }

        protected override bool CanRename(IFileSystemProjectItemViewModel item)
        {
            return false;
        }
    }
}
