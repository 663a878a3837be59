/*
 * Makes editable open documents read-only while an execution runs and restores them when it
 * completes. On start it takes two snapshots: the IDs of editable documents and the IDs of all
 * open documents. Only the first set is switched back later. A document that opens is made
 * read-only whenever the client's ShouldSetDocumentReadOnly returns true. On completion, documents
 * missing from the start snapshot are unlocked only where the file system allows editing their
 * file. Dispose unhooks the DocumentOpened handler attached in the constructor.
 */
using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.FileSystem;
using UiPath.Studio.Contracts.Utils;
using UiPath.Studio.Shell.Services.Interfaces;

namespace UiPath.Studio.Shell.Services;

public sealed class ExecutionDocumentsReadOnlyBehavior : IExecutionDocumentsReadOnlyBehavior
{
    public delegate IExecutionDocumentsReadOnlyBehavior Factory(IExecutionDocumentsReadOnlyBehaviorClient client);

    private readonly IExecutionDocumentsReadOnlyBehaviorClient _client;
    private readonly IDocumentService _documentService;
    private readonly IExtendedFileSystem _extendedFileSystem;
    private bool _isReadOnly;
    private HashSet<string> _originalDocuments = new();
    private HashSet<string> _trackedDocuments = new();

    public ExecutionDocumentsReadOnlyBehavior(
        IExecutionDocumentsReadOnlyBehaviorClient client,
        IDocumentService documentService,
        IExtendedFileSystem extendedFileSystem)
    {
        _documentService = documentService;
        _extendedFileSystem = extendedFileSystem;
        _documentService.DocumentOpened += OnDocumentOpened;
        _client = client;
    }

    public void Update(IExecutionManagerService executionManager)
    {
        // Only Started and Completed change anything; any other state leaves documents as they
        // are.
        if (executionManager.State == ExecutionState.Started)
        {
            Update(true);
        }
        else if (executionManager.State == ExecutionState.Completed)
        {
            Update(false);
        }
    }

    public void Update(bool readOnly)
    {
        if (readOnly)
        {
            // A repeated start is ignored, because a second snapshot would find the tracked
            // documents already read-only and lose them.
            if (_isReadOnly)
            {
                return;
            }

            _trackedDocuments = _documentService.GetDocumentsOfType<IDocument>()
                .Where(d => !d.IsReadOnly)
                .Select(d => d.DocumentId).Distinct().ToHashSet();
            _originalDocuments = _documentService.GetDocumentsOfType<IDocument>().Select(d => d.DocumentId).Distinct().ToHashSet();
            UpdateTrackedDocumentsReadOnly(true);
        }
        else
        {
            // Tracked documents are unlocked first, then documents opened during the run, and only
            // then are both snapshots emptied.
            UpdateTrackedDocumentsReadOnly(false);
            ClearUntrackedDocumentsReadOnly();
            _originalDocuments.Clear();
            _trackedDocuments.Clear();
        }

        _isReadOnly = readOnly;
    }

    public void Dispose()
    {
        _documentService.DocumentOpened -= OnDocumentOpened;
    }

    private void ClearUntrackedDocumentsReadOnly()
    {
        foreach (var document in _documentService.GetDocumentsOfType<IDocument>().ToList().Where(d => !_originalDocuments.Contains(d.DocumentId)))
        {
            try
            {
                var results = _extendedFileSystem.IsEditingAllowed(_extendedFileSystem.FileInfo.FromFileName(document.FilePath));
                // Unlocks only when every result allows editing; an empty result set also passes
                // All.
                if (results.All(r => r.IsEditingAllowed))
                {
                    _ = document.TrySetReadOnly(false);
                }
            }
            catch (Exception ex)
            {
                // A failure on one document is traced, and the loop goes on to the next.
                ex.Trace();
            }
        }
    }

    private Task OnDocumentOpened(object sender, DocumentEventArgs e)
    {
        if (_client.ShouldSetDocumentReadOnly())
        {
            _ = e.Document.TrySetReadOnly(true);
        }

        return Task.CompletedTask;
    }

    private void UpdateTrackedDocumentsReadOnly(bool readOnly)
    {
        foreach (var document in _documentService.GetDocumentsOfType<IDocument>().ToList().Where(d => _trackedDocuments.Contains(d.DocumentId)))
        {
            _ = document.TrySetReadOnly(readOnly);
        }
    }
}
