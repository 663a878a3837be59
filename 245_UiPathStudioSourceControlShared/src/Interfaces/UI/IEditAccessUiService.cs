/*
 * Extends the access command factory with begin-edit and end-edit TaskCommands, each typed by its
 * access arguments, and builds the per-file action controls for a project item.
 */
using System.Collections.Generic;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.SourceControl.Contracts.Interfaces;

namespace UiPath.Studio.SourceControl.Shared.Interfaces.UI
{
    public interface IEditAccessUiService : IAccessCommandFactory
    {
        TaskCommand<IBeginAccessArgs> BeginEditCommand { get; }

        TaskCommand<IEndAccessArgs> EndEditCommand { get; }

        IEnumerable<ActionControlDescription> CreateFileItemCommands(IProjectItem projectItem);
    }
}
