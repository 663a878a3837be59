/*
 * Supplies the Git data behind the shared history dialog. The base class drives the dialog, and
 * these overrides run the history provider's Enumerate and Diff against the current session's
 * repository. Both return null when no session is open.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Git.Interfaces.Core;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Contracts.Models;
using UiPath.Studio.SourceControl.Shared.Interfaces;
using UiPath.Studio.SourceControl.Shared.Models;
using UiPath.Studio.SourceControl.Shared.Services.UI;
using UiPath.Studio.SourceControl.Shared.ViewModels;

namespace UiPath.Studio.Plugin.Git.Services.UI
{
    public class ShowHistoryUiService : BaseShowHistoryUiService<IGitSourceControl>
    {
        private readonly IHistoryItemsProvider _historyItemsProvider;

        public ShowHistoryUiService(
            IGitSourceControl sourceControl,
            IControlDescriptionFactory controlDescriptionFactory,
            ISourceControlDialogService dialogService,
            ICommandFactory commandFactory,
            IBusyService busyService,
            System.Func<IRevisionDiffService, HistoryDialogViewModel> viewModelFactory,
            IHistoryItemsProvider historyItemsProvider) : base(sourceControl,
            controlDescriptionFactory, dialogService, commandFactory, busyService, viewModelFactory)
        {
            _historyItemsProvider = historyItemsProvider;
        }

        /// <summary>
        /// Compares two revisions through the provider inside the session, passing the newer
        /// revision first, matching the provider's argument order.
        /// </summary>
        public override async Task<IReadOnlyCollection<IChange>> Diff(Revision newer, Revision older)
        {
            var session = _sourceControl.GetCurrentSession();
            // With no open session the result is null rather than an empty collection, so callers
            // must handle null.
            if (session == null) return null;
            return await session.ExecuteAsync(r => _historyItemsProvider.Diff(r, newer, older));
        }

        /// <summary>
        /// A null path, the default, is handed to the provider unchanged.
        /// </summary>
        protected override async Task<IReadOnlyCollection<HistoryItem>> Enumerate(string path = null)
        {
            var session = _sourceControl.GetCurrentSession();
            if (session == null) return null;
            return await session.ExecuteAsync(r => _historyItemsProvider.Enumerate(r, path));
        }
    }
}
