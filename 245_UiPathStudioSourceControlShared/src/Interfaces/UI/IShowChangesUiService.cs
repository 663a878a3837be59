/*
 * Describes revisions by description, revision and path, and exposes show-changes as a path-keyed
 * TaskCommand, a control builder, and two async ShowChanges overloads: one for a revision pair and
 * one for a single change.
 */
using System.Threading.Tasks;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Contracts.Models;

namespace UiPath.Studio.SourceControl.Shared.Interfaces.UI
{
    public interface IRevisionInfo
    {
        string Description { get; }
        Revision Revision { get; }
        string Path { get; }
    }
    public interface IShowChangesUiService
    {
        TaskCommand<string> ShowChangesCommand { get; }

        ActionControlDescription CreateShowChangesControl(string path);

        /// <summary>
        /// The arguments are ordered newer first, then older.
        /// </summary>
        Task ShowChanges(IRevisionInfo newer, IRevisionInfo older);

        Task ShowChanges(IChange change);
    }
}
