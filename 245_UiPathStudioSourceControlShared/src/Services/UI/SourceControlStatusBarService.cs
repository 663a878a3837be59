/*
 * Supplies two source-control status bar items, a changes-count button and a working-directory
 * button, each paired with a string key. The constructor creates both view models once from
 * factory delegates, so every enumeration yields the same instances; the provider argument is not
 * stored. GetStatusBarItemViewModels is virtual, so derived services can add or replace items.
 */
using System;
using System.Collections.Generic;
using UiPath.Studio.Contracts;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Shared.ViewModels.StatusBarItems;

namespace UiPath.Studio.SourceControl.Shared.Services.UI
{
    /// <inheritdoc cref="SourceControlStatusBarService{TSourceControl}" />
    public class SourceControlStatusBarService<TSourceControl> : ISourceControlStatusBarService where TSourceControl : ISourceControlProvider
    {
        /// <summary>
        /// These keys fill the priority slot of each returned tuple; the changes-count item is
        /// yielded first.
        /// </summary>
        private const string ChangesNumberButtonKey = "ChangesNumberButton";
        private const string WorkingDirectoryButtonKey = "WorkingDirectoryButton";

        /// <inheritdoc />
        public SourceControlStatusBarService(TSourceControl sourceControlProvider,
            Func<SourceControlWorkingDirectoryViewModel<TSourceControl>> workingDirectoryStatusBarButton,
            Func<SourceControlChangesNumberViewModel<TSourceControl>> changesNumberStatusBarButton)
        {
            _workingDirectoryStatusBarButton = workingDirectoryStatusBarButton();
            _changesNumberStatusBarButton = changesNumberStatusBarButton();
        }

        private readonly SourceControlWorkingDirectoryViewModel<TSourceControl> _workingDirectoryStatusBarButton;
        private readonly SourceControlChangesNumberViewModel<TSourceControl> _changesNumberStatusBarButton;

        /// <inheritdoc />
        public virtual IEnumerable<(IStatusBarItemViewModel viewModel, string priority)> GetStatusBarItemViewModels()
        {
            yield return (_changesNumberStatusBarButton, ChangesNumberButtonKey);
            yield return (_workingDirectoryStatusBarButton, WorkingDirectoryButtonKey);
        }
    }
}
