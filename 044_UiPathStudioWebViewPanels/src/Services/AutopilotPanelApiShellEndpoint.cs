/*
 * Bridges Autopilot panel cards between the project process and the Studio shell, and ties cards
 * to the workflow file they belong to. RegisterCard builds a card whose action calls back into the
 * project side. It shows the card, and when the card is linked it also stores it in _workflowCards
 * under a workflow path. Document events keep that map in step with the editor: DocumentOpening
 * and DocumentOpened bracket a load through _loadingDocumentName, ActiveDocumentChanged hides the
 * old file's cards and shows the new file's, and DocumentClosed asks the project side to remove
 * each card of the closed file.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Plugin.Workflow.Contracts.AiRobot;
using UiPath.Studio.Plugin.Workflow.Contracts.Services;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.WebViewPanel;
using UiPath.Studio.Project.Client.Ipc.Services;
using UiPath.Studio.WebViewPanels.Interfaces;
using System.Linq;
using UiPath.Studio.Project.Client.Ipc;
using System;
using Void = UiPath.Studio.Plugin.Workflow.Contracts.Services.Void;

namespace UiPath.Studio.WebViewPanels.Services;

public class AutopilotPanelApiShellEndpoint : TwoWayShellEndpointBase<IAutopilotPanelApiShellEndpoint, IAutopilotPanelApiProjectEndpoint>, IAutopilotPanelApiShellEndpoint
{
    private readonly IDispatcherService _dispatcherService;
    private readonly ICommandFactory _commandFactory;
    private readonly IWebViewPanelsService _webViewPanelsService;
    private readonly IDocumentService _documentService;
    private readonly IProjectLoaderService _projectLoaderService;
    /// <summary>
    /// Linked cards keyed by workflow file path. A key is removed once its list becomes empty, and
    /// the whole map is cleared when the project unloads.
    /// </summary>
    private readonly Dictionary<string, List<PanelCardViewModelWrapper>> _workflowCards = new Dictionary<string, List<PanelCardViewModelWrapper>>();
    /// <summary>
    /// Path of the document between DocumentOpening and DocumentOpened, otherwise null; it
    /// redirects new cards to the file being opened.
    /// </summary>
    private string? _loadingDocumentName;

    public AutopilotPanelApiShellEndpoint(
        IDispatcherService dispatcherService,
        ICommandFactory commandFactory,
        IWebViewPanelsService webViewPanelsService,
        IDocumentService documentService,
        IProjectLoaderService projectLoaderService,
        IProjectProcessController processController)
        : base(processController)
    {
        _dispatcherService = dispatcherService;
        _commandFactory = commandFactory;
        _webViewPanelsService = webViewPanelsService;
        _documentService = documentService;
        _projectLoaderService = projectLoaderService;
        _projectLoaderService.ProjectUnloaded += _projectLoaderService_ProjectUnloaded;
        AttachToDocumentService();
    }

    public async Task<string> RegisterCard(string title, string description, string actionDisplayName, bool linkedToCurrentWorkflow)
    {
        var cardId = Guid.NewGuid().ToString();

        var newCard = new PanelCardViewModelWrapper(new PanelCardViewModel(cardId, AutopilotPanelCardType.Action)
        {
            Title = title,
            Description = description,
            ActionDisplayName = actionDisplayName
        })
        {
            // The command runs ExecuteCardAction with this card id in the project process, so the
            // action logic lives on the remote side.
            ActionCommand = _commandFactory.CreateTaskCommand(() => RemoteExecute<Void>(s => s.ExecuteCardAction(cardId), nameof(RegisterCard)))
        };

        await _dispatcherService.InvokeAsync(() =>
        {
            var activeDocumentName = _documentService.ActiveDocument?.FilePath;
            // While a file is opening, the card belongs to that file rather than to the document
            // still active.
            var updatedDocumentName = _loadingDocumentName ?? activeDocumentName;

            // The card is shown only if it belongs to the visible document. With no load in
            // progress both names match and the card is shown; if b.xaml is opening while a.xaml
            // is active, the card is only stored and appears when b.xaml becomes active. If both
            // are null, the card is shown.
            if (updatedDocumentName == activeDocumentName)
            {
                _webViewPanelsService.RegisterCard(newCard);
            }

            // Unlinked cards, or cards with no document path, are never stored, so they stay on
            // the panel across document switches.
            if (linkedToCurrentWorkflow && !string.IsNullOrWhiteSpace(updatedDocumentName))
            {
                if (_workflowCards.TryGetValue(updatedDocumentName, out var cards))
                {
                    cards.Add(newCard);
                }
                else
                {
                    _workflowCards.Add(updatedDocumentName, new List<PanelCardViewModelWrapper> { newCard });
                }
            }
        });

        return cardId;
    }

    public async Task<Void> RemoveCard(string cardId)
    {
        await _dispatcherService.InvokeAsync(() =>
        {
            _webViewPanelsService.RemoveCard(cardId);
            RemoveAttachedCard(cardId);
        });

        return new Void();
    }

    /// <summary>
    /// Searches every file's list, removes the first card with a matching id and stops there. An
    /// unknown id changes nothing.
    /// </summary>
    private void RemoveAttachedCard(string cardId)
    {
        string fileName = null;

        foreach (var workflowCard in _workflowCards)
        {
            var card = workflowCard.Value.FirstOrDefault(c => c.Id == cardId);

            if (card != null)
            {
                workflowCard.Value.Remove(card);
                fileName = workflowCard.Key;
                break;
            }
        }

        // Drops the key once its list is empty, so later lookups never find an empty list.
        if (fileName != null && _workflowCards[fileName].Count == 0)
        {
            _workflowCards.Remove(fileName);
        }
    }

    private void AttachToDocumentService()
    {
        _documentService.DocumentOpening += _documentService_DocumentOpening;
        _documentService.DocumentOpened += _documentService_DocumentOpened;
        _documentService.ActiveDocumentChanged += _documentService_ActiveDocumentChanged;
        _documentService.DocumentClosed += _documentService_DocumentClosed;
    }

    private Task _documentService_DocumentOpening(object sender, FileEventArgs e)
    {
        _loadingDocumentName = e.Path;
        return Task.CompletedTask;
    }

    private Task _documentService_DocumentOpened(object sender, DocumentEventArgs e)
    {
        _loadingDocumentName = null;
        return Task.CompletedTask;
    }

    private async Task _documentService_ActiveDocumentChanged(object sender, ChangeEventArgs<IDocument> e)
    {
        // ActiveDocumentChanged arriving while a load is still marked clears the mark, so later
        // cards go to the active document again; the event is traced as an error.
        if (_loadingDocumentName != null)
        {
            _loadingDocumentName = null;

            System.Diagnostics.Trace.TraceError("ActiveDocumentChanged was called without DocumentOpened being called first.");
        }

        // The old document's cards are removed before the new document's are registered. A null
        // path, meaning no document, skips that step.
        await ExecuteActionForWorkflowCards(e.OldValue?.FilePath, card => _webViewPanelsService.RemoveCard(card.Id));
        await ExecuteActionForWorkflowCards(e.NewValue?.FilePath, card => _webViewPanelsService.RegisterCard(card));
    }

    private async Task ExecuteActionForWorkflowCards(string workflowName, Action<PanelCardViewModelWrapper> action)
    {
        // Does nothing for a null path or a file with no stored cards.
        if (workflowName != null && _workflowCards.TryGetValue(workflowName, out var cards))
        {
            await _dispatcherService.InvokeAsync(() =>
            {
                foreach (var card in cards)
                {
                    action(card);
                }
            });
        }
    }

    private async Task _documentService_DocumentClosed(object sender, DocumentEventArgs e)
    {
        var documentName = e.Document.FilePath;

        if (documentName != null && _workflowCards.TryGetValue(documentName, out var cards))
        {
            // Snapshot, so the loop runs over a fixed set even if the list is changed while the
            // remote calls are awaited.
            var currentCards = cards?.ToArray();

            foreach (var card in (currentCards ?? Enumerable.Empty<PanelCardViewModelWrapper>()))
            {
                // Each removal goes through the project side one card at a time, before the key is
                // dropped locally.
                await RemoteExecute<bool>(s => s.RemoveCard(card.Id), nameof(_documentService_DocumentClosed));
            }
            _workflowCards.Remove(documentName);
        }
    }

    private void _projectLoaderService_ProjectUnloaded(object sender, EventArgs e)
    {
        // Only forgets the file links; it does not remove any card currently registered with the
        // panel service.
        _workflowCards.Clear();
    }
}
