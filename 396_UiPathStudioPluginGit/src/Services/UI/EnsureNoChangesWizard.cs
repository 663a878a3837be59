/*
 * Checks that there is nothing unsaved or uncommitted before a Git operation. It returns true only
 * when no open document is dirty and the repository reports no changes. Otherwise it shows the
 * offending paths to the user and returns false.
 */
using IGetChangesService = UiPath.Studio.Plugin.Git.Interfaces.Core.IGetChangesService;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Git.Interfaces.Core;
using UiPath.Studio.Plugin.Git.Interfaces.UI;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.Plugin.Git.LocalizationResources;
using System;

namespace UiPath.Studio.Plugin.Git.Services.UI
{
    public class EnsureNoChangesWizard : IEnsureNoChangesWizard
    {
        private readonly IGetChangesService _changesService;
        private readonly IMessageBoxService _messageBoxService;
        private readonly IDocumentService _documentService;

        public EnsureNoChangesWizard(IGetChangesService changesService, IMessageBoxService messageBoxService, IDocumentService documentService)
        {
            _changesService = changesService;
            _messageBoxService = messageBoxService;
            _documentService = documentService;
        }

        public async Task<bool> EnsureNoChanges(IGitSession session)
        {
            // Unsaved documents are checked first. If there are both unsaved documents and
            // uncommitted changes, only the unsaved list is shown.
            var unsaved = _documentService.Documents.Where(d => d.IsDirty).ToList();
            if (unsaved.Count > 0)
            {
                return 
                    ShowMessage(Resources.SaveChangesBefore,
                                unsaved.Select(c => c.FilePath));
            }

            // Changes come from the plugin's own IGetChangesService, chosen by the alias at the
            // top, and each is reported by its local item path.
            var changes = (await _changesService.GetChangesAsync(session)).ToList();
            if (changes.Count > 0)
            {
                return 
                    ShowMessage(Resources.CommitChangesBefore,
                                changes.Select(c => c.LocalItemPath));
            }

            return true;
        }

        /// <summary>
        /// Shows the paths one per line in the details, with a copy-to-clipboard command. It always
        /// returns false, so callers can return its result directly.
        /// </summary>
        private bool ShowMessage(string message, IEnumerable<string> paths)
        {
            _messageBoxService.Information(message, Resources.GIT)
                              .WithDetails(string.Join(Environment.NewLine, paths))
                              .WithCopyToClipboardCommand()
                              .Show();

            return false;
        }
    }
}
